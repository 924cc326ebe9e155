/*
 * Builds one shared Material alert dialog configuration from the app's Material color and font
 * resources, so that dialogs can reuse the same styling.
 */
using Xamarin.Forms;
using XF.Material.Forms;
using XF.Material.Forms.UI.Dialogs;
using XF.Material.Forms.UI.Dialogs.Configurations;

namespace BelbeVo.Models
{
    public static class AlertDialogsStyling
    {
        /// <summary>
        /// A public field that any caller can replace. The static constructor fills it before the
        /// class is first used.
        /// </summary>
        public static MaterialAlertDialogConfiguration _materialAlertDialogConfiguration;
        static AlertDialogsStyling()
        {
            // Colors and fonts are looked up by resource key, so those keys must be defined in the
            // Material resources. Message text is the title color at 80% opacity, and the scrim is
            // a fixed dark color at 32% opacity.
            _materialAlertDialogConfiguration = new MaterialAlertDialogConfiguration
            {
                BackgroundColor = Material.GetResource<Color>("Material.Color.Primary"),
                TitleTextColor = Material.GetResource<Color>("Material.Color.OnPrimary"),
                TitleFontFamily = Material.GetResource<OnPlatform<string>>("FontFamily.Exo2Bold"),

                MessageTextColor = Material.GetResource<Color>("Material.Color.OnPrimary").MultiplyAlpha(0.8),
                MessageFontFamily = Material.GetResource<OnPlatform<string>>("FontFamily.OpenSansRegular"),

                TintColor = Material.GetResource<Color>("Material.Color.OnPrimary"),

                ButtonFontFamily = Material.GetResource<OnPlatform<string>>("FontFamily.OpenSansSemiBold"),

                CornerRadius = 8,
                ScrimColor = Color.FromHex("#232F34").MultiplyAlpha(0.32),
                ButtonAllCaps = false
            };
        }
    }
}
