/*
 * Login page for two account kinds chosen at construction: institution accounts log in by
 * username, individual accounts by email. On button press it checks that both fields are filled.
 * It then calls the matching repository login inside a loading dialog, but only if a connection is
 * reported. A reply of "1" replaces this page with the home page. Any other reply is shown in an
 * alert and read aloud.
 */
using ImageCircle.Forms.Plugin.Abstractions;
using Newtonsoft.Json;
using BelbeVo.Repository;
using Plugin.DeviceInfo;
using Plugin.Connectivity;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XF.Material.Forms.UI.Dialogs;
using Xamarin.Essentials;

namespace BelbeVo.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginView : ContentPage
	{
		private GenericRepository _genericRepository { get; set; }
		/// <summary>
		/// Set once in the constructor and passed on to the home and forgot-password pages.
		/// </summary>
		public bool _IsAdmin { get; set; }

		public LoginView( bool IsAdmin)
		{
			InitializeComponent();
			_IsAdmin = IsAdmin;
			if(IsAdmin==true)
            {
				Title = "INSTITUTION ACCOUNT";
				txtname.Placeholder = "Username";
            }
            else
            {
				Title = "INDIVIDUAL ACCOUNT";
				txtname.Placeholder = "Email";
			}
			_genericRepository = new GenericRepository();
		}
		private async void MaterialButton_Clicked(object sender, EventArgs e)
		{
			try {

				// An empty or null field stops before any network call; the username message wins
				// when both are empty.
				if (string.IsNullOrEmpty(txtname.Text) || string.IsNullOrEmpty(txtpassword.Text))
				{
					if (string.IsNullOrEmpty(txtname.Text))
					{
						Vibrate();
						await MaterialDialog.Instance.SnackbarAsync(message: "Username Cannot be empty",
							actionButtonText: "Got It",
							msDuration: 3000);
					}
					
					else if (string.IsNullOrEmpty(txtpassword.Text))
					{
						Vibrate();
						await MaterialDialog.Instance.SnackbarAsync(message: "Password Cannot be empty",
							actionButtonText: "Got It",
							msDuration: 3000);
					}
					else
                    {
						Vibrate();
						await MaterialDialog.Instance.SnackbarAsync(message: "Input Field Cannot be empty",
							actionButtonText: "Got It",
							msDuration: 3000);
					}

					
				}
                else
                {

					// Disposing the handle closes the loading dialog, also when an exception
					// leaves the block for the catch below.
					using (await MaterialDialog.Instance.LoadingDialogAsync(message: "Please wait..."))
					{

						if (CrossConnectivity.Current.IsConnected)
						{

							
							if (_IsAdmin == true)
							{
								Guid instiloginguid = Guid.NewGuid();

								string LoginStatus = await _genericRepository.Institutionlogin(instiloginguid,txtname.Text, txtpassword.Text);

								// Success is signalled only by the exact string "1"; any other
								// text is treated as the error message to show.
								if (LoginStatus == "1")
								{
                                    // Inserting the home page below this one and then popping
                                    // leaves the home page in this page's place, so back
                                    // navigation does not return to login.
                                    Navigation.InsertPageBefore(new HomeView(_IsAdmin), this);
                                    await Navigation.PopAsync();
								}
								else
								{
									Vibrate();
									await MaterialDialog.Instance.AlertAsync(message: LoginStatus,
										title: "Error logging you in",
										acceptButtonText: "Got It");

                                    await TextToSpeech.SpeakAsync(LoginStatus);
								}
							}
							else
							{
								Guid indiloginguid = Guid.NewGuid();

								string LoginStatus = await _genericRepository.Individuallogin(indiloginguid, txtname.Text, txtpassword.Text);

								if (LoginStatus == "1")
								{
                                    Navigation.InsertPageBefore(new HomeView(_IsAdmin), this);
                                    await Navigation.PopAsync();
								}
								else
								{
									Vibrate();
									await MaterialDialog.Instance.AlertAsync(message: LoginStatus,
										title: "Error logging you in",
										acceptButtonText: "Got It");
                                    await TextToSpeech.SpeakAsync(LoginStatus);
                                }
							}

						}
						else
						{
							Vibrate();
							await MaterialDialog.Instance.AlertAsync(message: "Please check your internet",
							title: "Error logging you in",
							acceptButtonText: "Got It");
						}
					}

				}
			}
			catch(Exception ec)
            {
				// Every exception from the network call or navigation ends here with the same
				// message; the exception itself is not shown.
				await MaterialDialog.Instance.AlertAsync(message: "Error logging you in",
					title: "Weak-Network",
					acceptButtonText: "Re-Try");
			}
		}
        /// <summary>
        /// The platform's default vibration runs first, then one lasting 0.4 seconds.
        /// </summary>
        public void Vibrate()
        {
			Vibration.Vibrate();
			var duration = TimeSpan.FromSeconds(0.4);
			Vibration.Vibrate(duration);
		}
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
			// The current account mode is handed on so the reset page matches it.
			await Navigation.PushAsync(new ForgotPassView(_IsAdmin));
		}
    }

}
