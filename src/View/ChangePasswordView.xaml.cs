/*
 * Lets a user change their password from a popup page. The button handler checks the three entry
 * fields, then, if the device reports a connection, sends the old and new password to the
 * repository and shows the server's reply in an alert. A validation failure, a missing connection
 * or any exception each ends with a vibration plus a snackbar or alert, and the handler does not
 * close the popup itself. One repository instance is created in the constructor and reused for
 * every click.
 */
using System;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Pages;
using BelbeVo.Repository;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XF.Material.Forms.UI.Dialogs;
namespace BelbeVo.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordView : PopupPage
    {
        private GenericRepository _genericRepository { get; set; }
        public bool _IsAdmin { get; set; }
        public ChangePasswordView(bool IsAdmin)
        {
            // Must run before the handler can use the named entries txtOldpassword, txtNewpassword
            // and txtCpassword.
            InitializeComponent();
            _IsAdmin = IsAdmin;
            _genericRepository = new GenericRepository();
        }

        private async void MaterialButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The outer test joins all failure cases; the inner chain reports only the first
                // that fails, in the order current, new, confirm, match, so an empty current
                // password with mismatched new values shows just the current-password message.
                if (string.IsNullOrEmpty(txtOldpassword.Text) || string.IsNullOrEmpty(txtNewpassword.Text)
                                                              || string.IsNullOrEmpty(txtCpassword.Text) || txtNewpassword.Text != txtCpassword.Text)
                {
                    if (string.IsNullOrEmpty(txtOldpassword.Text))
                    {
                        Vibrate();
                        await MaterialDialog.Instance.SnackbarAsync(message: "Current Password Cannot be empty",
                            actionButtonText: "Got It",
                            msDuration: 3000);
                        return;
                    }
                    else if (string.IsNullOrEmpty(txtNewpassword.Text))
                    {
                        Vibrate();
                        await MaterialDialog.Instance.SnackbarAsync(message: "New Password Cannot be empty",
                            actionButtonText: "Got It",
                            msDuration: 3000);
                        return;
                    }
                    else if (string.IsNullOrEmpty(txtCpassword.Text))
                    {
                        Vibrate();
                        await MaterialDialog.Instance.SnackbarAsync(message: "Confirm Password Cannot be empty",
                            actionButtonText: "Got It",
                            msDuration: 3000);
                        return;
                    }
                    else if (txtNewpassword.Text != txtCpassword.Text)
                    {
                        Vibrate();
                        await MaterialDialog.Instance.SnackbarAsync(message: "New Password and Confirm Password doesn't match",
                            actionButtonText: "Got It",
                            msDuration: 3000);
                        return;
                    }
                    else
                    {
                        Vibrate();
                        await MaterialDialog.Instance.SnackbarAsync(message: "Passwords Cannot be empty",
                            actionButtonText: "Got It",
                            msDuration: 3000);
                        return;
                    }
                }

                // Only a reported connection leads to the server call; otherwise control falls
                // through to the internet alert below.
                if (CrossConnectivity.Current.IsConnected)
                {
                    // The using block disposes the loading dialog when control leaves it, whether
                    // by the return below or by an exception.
                    using (await MaterialDialog.Instance.LoadingDialogAsync(message: "Please wait..."))
                    {
                        var response = await _genericRepository.ChangePassword(txtOldpassword.Text, txtNewpassword.Text);
                        // Success is signalled by the string "1"; any other value counts as
                        // failure, and the server's output text is shown either way.
                        if (response.valid == "1")
                        {
                            await MaterialDialog.Instance.AlertAsync(message: response.output, title: "Good",
                                acceptButtonText: "Got It");
                        }
                        else
                        {
                            Vibrate();
                            await MaterialDialog.Instance.AlertAsync(message: response.output, title: "Sorry",
                                acceptButtonText: "Got It");
                        }

                        // Skips the no-connection alert that follows the block.
                        return;
                    }
                }

                Vibrate();
                await MaterialDialog.Instance.AlertAsync(message: "Please check your internet", title: "Error",
                    acceptButtonText: "Got It");
            }

            catch (Exception)
            {
                // Reached for any exception thrown in the try block, such as one from the
                // repository call, and reports it as an unreachable server.
                Vibrate();
                await MaterialDialog.Instance.AlertAsync(message: "Server Unreachable", title: "Error",
                    acceptButtonText: "Try-Again");
            }
        }
        public void Vibrate()
        {
            // Two calls in a row: the first with the default duration, the second lasting 0.4
            // seconds.
            Xamarin.Essentials.Vibration.Vibrate();
            Xamarin.Essentials.Vibration.Vibrate(TimeSpan.FromSeconds(0.4));
        }
    }
}
