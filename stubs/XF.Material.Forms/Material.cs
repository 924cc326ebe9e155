// Stand-in for the XF.Material.Forms package, which no registry here serves: the Material controls
// as the plain Xamarin.Forms controls they draw on, and each dialog as a popup page pushed through
// PopupNavigation, as the real package shows them.
using System;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using XF.Material.Forms.UI;
using XF.Material.Forms.UI.Dialogs.Configurations;

namespace XF.Material.Forms
{
    public static class Material
    {
        public static T GetResource<T>(string key)
        {
            return Application.Current.Resources.TryGetValue(key, out var value) && value is T resource ? resource : default(T);
        }
    }
}

namespace XF.Material.Forms.UI
{
    public enum MaterialTextFieldInputType
    {
        Plain,
        Text,
        Password,
        Telephone,
        Numeric,
        NumericPassword
    }

    public enum MaterialButtonType
    {
        Flat,
        Text
    }

    public class MaterialTextField : Entry
    {
        MaterialTextFieldInputType _inputType;

        public MaterialTextFieldInputType InputType
        {
            get => _inputType;
            set
            {
                _inputType = value;
                // InputType only switches IsPassword here and leaves Keyboard as it is; the
                // package's text field also picks a numeric or telephone keyboard for those input
                // types.
                IsPassword = value == MaterialTextFieldInputType.Password || value == MaterialTextFieldInputType.NumericPassword;
            }
        }

        public bool AlwaysShowUnderline { get; set; }

        public string TextFontFamily
        {
            get => FontFamily;
            set => FontFamily = value;
        }
    }

    /// <summary>
    /// ButtonType, PressedBackgroundColor and AllCaps are only stored and change nothing on screen,
    /// unlike the package's button, which draws from them; the same holds for AlwaysShowUnderline,
    /// Image and Elevation on the other controls.
    /// </summary>
    public class MaterialButton : Button
    {
        public MaterialButtonType ButtonType { get; set; }
        public Color PressedBackgroundColor { get; set; }
        public bool AllCaps { get; set; }
    }

    public class MaterialChip : Label
    {
        public string Image { get; set; }
    }

    public class MaterialCard : Frame
    {
        public float Elevation { get; set; }
    }
}

namespace XF.Material.Forms.UI.Dialogs.Configurations
{
    public class MaterialAlertDialogConfiguration
    {
        public Color BackgroundColor { get; set; }
        public Color TitleTextColor { get; set; }
        public string TitleFontFamily { get; set; }
        public Color MessageTextColor { get; set; }
        public string MessageFontFamily { get; set; }
        public Color TintColor { get; set; }
        public string ButtonFontFamily { get; set; }
        public float CornerRadius { get; set; }
        public Color ScrimColor { get; set; }
        public bool ButtonAllCaps { get; set; }
    }

    public class MaterialInputDialogConfiguration : MaterialAlertDialogConfiguration
    {
        public MaterialTextFieldInputType InputType { get; set; }
        public Color InputPlaceholderColor { get; set; }
        public Color InputTextColor { get; set; }
    }
}

namespace XF.Material.Forms.UI.Dialogs
{
    public class MaterialDialog
    {
        public static MaterialDialog Instance { get; } = new MaterialDialog();

        /// <summary>
        /// The configuration argument is ignored, so its colours, fonts, corner radius and scrim
        /// never reach the page, while the package styles the dialog from it.
        /// </summary>
        public Task AlertAsync(string message, string title = null, string acceptButtonText = "Ok", MaterialAlertDialogConfiguration configuration = null)
        {
            return new MaterialDialogPage(title, message, null, acceptButtonText).ShowAsync();
        }

        /// <summary>
        /// Returns the text typed when the confirming button is tapped, and null when dismissed.
        /// </summary>
        public async Task<string> InputAsync(string title = null, string message = null, string inputText = null, string inputPlaceholder = "Start typing",
            string confirmingText = "Ok", string dismissiveText = "Cancel", MaterialInputDialogConfiguration configuration = null)
        {
            // Of the configuration, only InputType is read; the package also applies the colours
            // and fonts it carries.
            var input = new MaterialTextField { Text = inputText, Placeholder = inputPlaceholder, InputType = configuration?.InputType ?? MaterialTextFieldInputType.Plain };
            var choice = await new MaterialDialogPage(title, message, input, confirmingText, dismissiveText).ShowAsync();
            return choice == 0 ? input.Text ?? string.Empty : null;
        }

        public Task<bool> SnackbarAsync(string message, string actionButtonText, int msDuration)
        {
            return SnackbarAsync(message, actionButtonText, TimeSpan.FromMilliseconds(msDuration));
        }

        /// <summary>
        /// True when the action is tapped; false when the snackbar leaves by itself after its duration.
        /// </summary>
        public async Task<bool> SnackbarAsync(string message, string actionButtonText, TimeSpan duration)
        {
            var snackbar = new MaterialDialogPage(null, message, null, actionButtonText);
            Device.StartTimer(duration, () =>
            {
                snackbar.Dispose();
                return false;
            });
            return await snackbar.ShowAsync() == 0;
        }

        public Task SnackbarAsync(string message, int msDuration)
        {
            return SnackbarAsync(message, null, TimeSpan.FromMilliseconds(msDuration));
        }

        /// <summary>
        /// A dialog with no button; it leaves when the returned handle is disposed.
        /// </summary>
        public async Task<IDisposable> LoadingDialogAsync(string message, MaterialAlertDialogConfiguration configuration = null)
        {
            // Only a label is shown and the configuration is ignored, whereas the package's
            // loading dialog also shows a progress indicator styled from that configuration.
            var loading = new MaterialDialogPage(null, message, null);
            await PopupNavigation.Instance.PushAsync(loading);
            return loading;
        }
    }

    class MaterialDialogPage : PopupPage, IDisposable
    {
        readonly TaskCompletionSource<int> _choice = new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);
        int _chosen = -1;

        public MaterialDialogPage(string title, string message, View input, params string[] buttons)
        {
            var layout = new StackLayout();
            if (title != null)
            {
                layout.Children.Add(new Label { Text = title, FontAttributes = FontAttributes.Bold });
            }
            layout.Children.Add(new Label { Text = message });
            if (input != null)
            {
                layout.Children.Add(input);
            }
            for (var i = 0; i < buttons.Length; i++)
            {
                if (buttons[i] == null)
                {
                    continue;
                }
                var index = i;
                var button = new Button { Text = buttons[i] };
                button.Clicked += (sender, e) =>
                {
                    _chosen = index;
                    Dispose();
                };
                layout.Children.Add(button);
            }
            Content = layout;
        }

        /// <summary>
        /// Pushes the dialog and ends with the index of the button tapped, or -1 when it left otherwise.
        /// </summary>
        public async Task<int> ShowAsync()
        {
            await PopupNavigation.Instance.PushAsync(this);
            return await _choice.Task;
        }

        public void Dispose()
        {
            if (PopupNavigation.Instance.PopupStack.Contains(this))
            {
                PopupNavigation.Instance.RemovePageAsync(this);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _choice.TrySetResult(_chosen);
        }
    }
}
