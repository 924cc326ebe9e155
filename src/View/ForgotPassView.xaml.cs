/*
 * Verifies a user by secret question before opening the password screen. The constructor's flag
 * picks admin or individual mode, which sets the entry placeholder and button text. On click, the
 * handler makes the mode's two repository calls in order: it fetches the question for the entered
 * value, shows it in an input dialog, then sends the answer. A result of "1" pushes PasswordView
 * in the same mode; every other outcome vibrates and shows a message. A loading dialog covers all
 * the server work.
 */
using Plugin.Connectivity;
using System;
using BelbeVo.Repository;
using BelbeVo.View;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XF.Material.Forms.UI;
using XF.Material.Forms.UI.Dialogs;
using XF.Material.Forms.UI.Dialogs.Configurations;

namespace BelbeVo.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPassView : ContentPage
    {
        /// <summary>
        /// Created once in the constructor and reused on every click, so the lookup and the answer
        /// check share one instance.
        /// </summary>
        private GenericRepository _genericRepository { get; set; }
        /// <summary>
        /// Set once at construction; it picks the labels, which pair of repository calls the
        /// handler makes, and the mode passed on to PasswordView.
        /// </summary>
        public bool _IsAdmin { get; set; }
        public ForgotPassView(bool IsAdmin)
        {
            InitializeComponent();
            _IsAdmin = IsAdmin;
            // Only the labels differ here; the handler checks only for non-empty text, so an entry
            // is never validated as an email or username format.
            if (IsAdmin)
            {

                txtUsername.Placeholder = "Enter Username";
                BtnForget.Text = "Verify Username";
            }
            else
            {
                txtUsername.Placeholder = "Enter Email";
                BtnForget.Text = "Verify Email";
            }
            _genericRepository = new GenericRepository();

        }

        /// <summary>
        /// Each failure path vibrates first and then shows a snackbar or alert, so failures always
        /// give both a haptic and a visible signal. Any exception in this handler, including one
        /// thrown by a repository call, is reported as "Server Unreachable".
        /// </summary>
        private async void MaterialButton_Clicked(object sender, EventArgs e)
        {
            try
            {
               
                // Whitespace-only text such as " " is not empty, so it passes this check and is
                // sent to the server.
                if (string.IsNullOrEmpty(txtUsername.Text))
                {
                    Vibrate();
                    await MaterialDialog.Instance.SnackbarAsync("Username Cannot be empty", "Got It", 3000);
                    return;
                }

                // Connectivity is checked once per click, before any request; a connection lost
                // afterwards shows up as an exception, which the catch reports as "Server
                // Unreachable".
                if (CrossConnectivity.Current.IsConnected)
                {

                    // Disposing the returned handle closes the loading dialog, so the using block
                    // closes it on every exit: normal completion, the early return after a
                    // cancelled answer, or an exception before the catch runs. The input dialog
                    // and alerts inside are awaited before that disposal.
                    using (await MaterialDialog.Instance.LoadingDialogAsync(message: "Please wait..."))
                    {

                        if (_IsAdmin)
                        {
                            var response = await _genericRepository.GetUserQuestions(txtUsername.Text);
                            // valid is compared with the string "1"; any other value, including
                            // null, goes to the error branch.
                            if (response.valid == "1")
                            {
                                var configuration = new MaterialInputDialogConfiguration
                                {
                                    InputType = MaterialTextFieldInputType.Plain,
                                    CornerRadius = 8,

                                    BackgroundColor = Color.FromHex("#2c3e50"),
                                    TitleTextColor = Color.White,
                                    MessageTextColor = Color.FromHex("#DEFFFFFF"),
                                    TintColor = Color.White,
                                    InputPlaceholderColor = Color.White.MultiplyAlpha(0.6),
                                    InputTextColor = Color.White
                                };
                                
                                // The question text from output becomes the dialog message. If the
                                // user cancels, InputAsync returns null and nothing is sent.
                                var answer = await MaterialDialog.Instance.InputAsync("Confirm Secret Question", response.output, null,
                                    "Enter your Answer",
                                    "Submit", "Cancel", configuration);
                                if (answer == null)
                                {
                                    return;
                                }

                                // The account is identified by Settings.Username rather than the
                                // typed text, together with the question exactly as received and
                                // the typed answer.
                                var result = await _genericRepository.ConfirmSecretAnswerInstitution(Settings.Username, response.output, answer);
                                // The result string is both status and message: "1" means
                                // accepted, and any other value is shown as the alert body.
                                if (result == "1")
                                {
                                    await Navigation.PushAsync(new PasswordView(_IsAdmin));
                                }
                                else
                                {
                                    Vibrate();
                                    await MaterialDialog.Instance.AlertAsync(result, "Sorry", "Got It");
                                }
                            }
                            else
                            {
                               // Both branches show response.output as the message; ErrorMsg only
                               // chooses the title, "Sorry" when it has text and "Error" when it
                               // is null or empty.
                               if (!string.IsNullOrEmpty(response.ErrorMsg))
                                {
                                    Vibrate();
                                    await MaterialDialog.Instance.AlertAsync(response.output, "Sorry", "Got It");
                                }
                                else
                                {
                                    Vibrate();
                                    await MaterialDialog.Instance.AlertAsync(response.output, "Error", "Got It");
                                }
                            }
                        }
                        else
                        { 
                            // Mirrors the admin branch step for step, using the individual
                            // question lookup for the entered email.
                            var response = await _genericRepository.GetIndividualSecretQuestion(txtUsername.Text);
                            if (response.valid == "1")
                            {

                                var configuration = new MaterialInputDialogConfiguration
                                {
                                    InputType = MaterialTextFieldInputType.Plain,
                                    CornerRadius = 8,

                                    BackgroundColor = Color.FromHex("#2c3e50"),
                                    TitleTextColor = Color.White,
                                    MessageTextColor = Color.FromHex("#DEFFFFFF"),
                                    TintColor = Color.White,
                                    InputPlaceholderColor = Color.White.MultiplyAlpha(0.6),
                                    InputTextColor = Color.White
                                };

                                var answer = await MaterialDialog.Instance.InputAsync("Confirm Secret Question", response.output, null,
                                    "Enter your Anser",
                                    "Submit", "Cancel", configuration);
                                if (answer == null)
                                {
                                    return;
                                }

                                // Here Settings.Email identifies the account and is sent with the
                                // received question and the typed answer; "1" again means
                                // accepted.
                                var result = await _genericRepository.ConfirmSecretAnswerIndividual(Settings.Email, response.output, answer);
                                if (result == "1")
                                {
                                    await Navigation.PushAsync(new PasswordView(_IsAdmin));
                                }
                                else
                                {
                                    Vibrate();
                                    await MaterialDialog.Instance.AlertAsync(result, "Sorry", "Got It");
                                }
                            }
                            else
                            {
                                // As in the admin branch, the message is always response.output
                                // and ErrorMsg decides only whether the title reads "Sorry" or
                                // "Error".
                                if (!string.IsNullOrEmpty(response.ErrorMsg))
                                {
                                    Vibrate();
                                    await MaterialDialog.Instance.AlertAsync(response.output, "Sorry", "Got It");
                                }
                                else
                                {
                                    Vibrate();
                                    await MaterialDialog.Instance.AlertAsync(response.output, "Error", "Got It");
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Reached only when no connection is reported, so no repository call is made.
                    Vibrate();
                    await MaterialDialog.Instance.AlertAsync("Please check your internet", "Error", "Got It");
                }
            }
            catch (Exception)
            {
                Vibrate();
                await MaterialDialog.Instance.AlertAsync("Server Unreachable", "Error", "Try-Again");
            }
        }

        /// <summary>
        /// Issues two vibration requests back to back: one with the platform's default length, then
        /// one of 0.4 seconds (TimeSpan.FromSeconds(.4) is 400 ms).
        /// </summary>
        public void Vibrate()
        {
            Xamarin.Essentials.Vibration.Vibrate();
            var duration = TimeSpan.FromSeconds(.4);
            Xamarin.Essentials.Vibration.Vibrate(duration);
        }

    }
}
