/*
 * Lets the user set a new password. The button handler first checks the two text fields locally,
 * then checks connectivity, then calls one of two repository reset methods, chosen by the admin
 * flag given to the constructor, and reports the server's reply. A reply whose valid field is "1"
 * shows its message and opens the home view. Every other outcome vibrates and shows a snackbar or
 * alert, and any exception becomes a generic "Server Unreachable" alert.
 */
using System;
using BelbeVo.Models;
using BelbeVo.Repository;
using XF.Material.Forms.UI.Dialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVo.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PasswordView : ContentPage
    {
        /// <summary>
        /// Set once in the constructor; true sends the reset to the institution endpoint, false to
        /// the individual one.
        /// </summary>
        public bool _IsAdmin { get; set; }
        GenericRepository _genericRepository { get; set; }
        public PasswordView(bool IsAdmin)
        {
            InitializeComponent();
            _IsAdmin = IsAdmin;
            _genericRepository = new GenericRepository();
        }

        private async void MaterialButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Validation runs before the connectivity check, so an empty field or a mismatch
                // never reaches the server. New-password emptiness is checked first, so when both
                // fields are empty only that message appears.
                if (string.IsNullOrEmpty(txtNewPass.Text) || string.IsNullOrEmpty(txtCPassword.Text) || (txtNewPass.Text != txtCPassword.Text))
                {
                    if (string.IsNullOrEmpty(txtNewPass.Text))
                    {
                        Vibrate();
                        await MaterialDialog.Instance.SnackbarAsync("Password Cannot be empty", "Got It", 3000);
                        return;
                    }
                    else if (string.IsNullOrEmpty(txtCPassword.Text))
                    {
                        Vibrate();
                        await MaterialDialog.Instance.SnackbarAsync("Confirm Password Cannot be empty", "Got It", 3000);
                        return;
                    }
                    else if (txtNewPass.Text != txtCPassword.Text)
                    {
                        Vibrate();
                        await MaterialDialog.Instance.SnackbarAsync("New Password and Confirm Password does'nt Match", "Got It", 3000);
                        return;
                    }
                    else
                    {
                        Vibrate();
                        await MaterialDialog.Instance.SnackbarAsync("Password Cannot be empty", "Got It", 3000);
                        return;
                    }
                }

                if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                {
                    // The using block closes the loading dialog whenever the block exits, on the
                    // early returns and when an exception passes out to the catch below.
                    using (await MaterialDialog.Instance.LoadingDialogAsync(message: "Please wait..."))
                    {
                        if (_IsAdmin)
                        {
                            var Pass = await _genericRepository.ForgetPasswordInstitution(txtNewPass.Text);
                            // Only the exact string "1" counts as success; any other value, null
                            // included, takes the failure path and shows output as the error text.
                            if (Pass.valid == "1")
                            {
                                await MaterialDialog.Instance.AlertAsync(Pass.output, "Alright", "Okay");
                                // PushAsync keeps this page on the navigation stack beneath the
                                // home view rather than replacing it.
                                await Navigation.PushAsync(new HomeCalView());
                                return;
                            }
                            Vibrate();
                            await MaterialDialog.Instance.AlertAsync(Pass.output, "Sorry", "Got It");
                            return;
                        }
                        else
                        {
                            var Pass = await _genericRepository.ForgetPasswordIndividual(txtNewPass.Text);
                            if (Pass.valid == "1")
                            {
                                await MaterialDialog.Instance.AlertAsync(Pass.output, "Alright", "Okay");
                                await Navigation.PushAsync(new HomeCalView());
                                return;
                            }
                            Vibrate();
                            await MaterialDialog.Instance.AlertAsync(Pass.output, "Sorry", "Got It");
                            return;
                        }
                    }
                }
                else
                {
                    Vibrate();
                    await MaterialDialog.Instance.AlertAsync("Please check your internet", "Error", "Got It");
                    return;
                }
            }
            catch (Exception)
            {
                Vibrate();
                await MaterialDialog.Instance.AlertAsync("Server Unreachable", "Error", "Try-Again");
            }
        }



        /// <summary>
        /// This section handles the Vibration effect
        /// </summary>
        public void Vibrate()
        {
            // Runs the platform's default vibration, then a second one lasting 0.4 seconds.
            Xamarin.Essentials.Vibration.Vibrate();
            var duration = TimeSpan.FromSeconds(0.4);
            Xamarin.Essentials.Vibration.Vibrate(duration);
        }
    }
}
