/*
 * Shows the signed-in user's profile page, with the username, today's date and the subscription
 * status from the repository. The constructor fills the labels, starts GetStatus without waiting
 * for it and dismisses the topmost popup page. GetStatus checks connectivity first and only then
 * calls the repository under a loading dialog. Any failure vibrates the device and shows a
 * snackbar or alert. Tapping the bound gesture opens the change-password popup.
 */
using Rg.Plugins.Popup.Services;
using System;
using BelbeVo.Repository;
using XF.Material.Forms.UI.Dialogs;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelbeVo.Models;
using Rg.Plugins.Popup.Pages;

namespace BelbeVo.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileView : ContentPage
    {
        public bool _IsAdmin { get;  set; }
        GenericRepository _genericRepository { get; set; }

        public ProfileView( bool IsAdmin)
        {
            InitializeComponent();
            _IsAdmin = IsAdmin;
            username.Text = Settings.Username;
            // Format gives the full day name, two-digit day, full month name and four-digit year,
            // in the current culture.
            date.Text = System.DateTime.Now.ToString("dddd, dd MMMM yyyy");
            _genericRepository = new GenericRepository();
            // The page appears before the subscription label is set, since this call is not
            // awaited.
            GetStatus().GetAwaiter();
            PopupNavigation.Instance.PopAsync().GetAwaiter();
        }
  
        public async System.Threading.Tasks.Task GetStatus()
        {
            try
            {
                if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                {
                    // Disposing the dialog closes it when the block exits, including when an
                    // exception is thrown.
                    using (await MaterialDialog.Instance.LoadingDialogAsync(message: "Please wait..."))
                    {
                        // A session id that is not a valid Guid throws here, and the catch below
                        // reports it as "Server Unreachable".
                        var checkstatus = await _genericRepository.checkstatus(System.Guid.Parse(Repository.Settings.clientSessionId));
                        if (checkstatus != null)
                        {
                            // Each entry overwrites the label, so the last subscription wins, and
                            // an empty result leaves the label unchanged.
                            foreach (checkSub check in checkstatus)
                            {
                                sub.Text = check.subscription;
                            }
                        }
                        else
                        {
                            Vibrate();
                            await MaterialDialog.Instance.SnackbarAsync(message: "Unable to check Subscription",
                                               msDuration: 3000);
                        }
                    }
                }
                else
                {
                    Vibrate();
                    await MaterialDialog.Instance.AlertAsync(message: "Please check your internet",
                                                    title: "Error");
                }

            }
            catch (Exception)
            {
                Vibrate();
                await MaterialDialog.Instance.AlertAsync(message: $"Server Unreachable",
                                          title: "Error",
                                          acceptButtonText: "Try-Again");
            }
        }

        public void Vibrate()
        {
            // Two vibrations run: the platform default, then one of 0.4 seconds.
            Vibration.Vibrate();
            var duration = TimeSpan.FromSeconds(0.4);
            Vibration.Vibrate(duration);
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The admin flag from the constructor is passed on to the popup.
            await PopupNavigation.Instance.PushAsync(new ChangePasswordView(_IsAdmin));
        }
    }
}
