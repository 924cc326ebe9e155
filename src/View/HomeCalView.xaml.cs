/*
 * Code-behind for a home page whose tap handlers each push another page onto the navigation stack.
 * The payment page opens only when the device reports a connection, and a dialog appears if
 * checking or opening it throws. The hardware back button instead asks, on the main thread,
 * whether to exit, and on confirmation closes the app through a platform service.
 */
using Plugin.Connectivity;
using System;
using System.Threading.Tasks;
using BelbeVo.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XF.Material.Forms.UI.Dialogs;

namespace BelbeVo.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeCalView : ContentPage
    {
        public HomeCalView()
        {
            InitializeComponent();
        }

        public async Task SpeakNowDefaultSettings()
        {
            // Speaks the fixed welcome text aloud; the returned task completes when speaking ends.
            await TextToSpeech.SpeakAsync("Welcome to SOLSATEC result verification");
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new LoginView(true));
        }

        private async void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new LoginView(false));
        }

        private async void TapGestureRecognizer_Tapped_2(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new InstantVerifiyView());
        }

        private async void TapGestureRecognizer_Tapped_3(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new QRScanView());    
        }

        private async void TapGestureRecognizer_Tapped_4(object sender, EventArgs e)
        {
            try
            {
                // When no connection is reported, the tap does nothing and no dialog appears.
                if (CrossConnectivity.Current.IsConnected)
                {
                    await Navigation.PushAsync(new PaymentView());
                }
            }
            catch (Exception)
            {
                await MaterialDialog.Instance.AlertAsync("Server Unreachable", "Error", "Try-Again");
            }
        }

        private async void TapGestureRecognizer_Tapped_5(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new FAQView());
        }
        protected override bool OnBackButtonPressed()
        {
            bool result = false;
            Device.BeginInvokeOnMainThread(async () =>
            {
                // To display the Mobile device vibration Feedback 
                Vibration.Vibrate();
                // Two vibrations in a row: one of default length, then one of 0.4 seconds.
                Vibration.Vibrate(TimeSpan.FromSeconds(0.40));

                result = await DisplayAlert("Alert", "Do you really want to exit?", "Yes", "No");
                if (result)
                {
                    // call the instance of the Dependency and call the method
                    DependencyService.Get<ICloseApplication>()?.closeApplication();
                }
            });

            // The lambda sets result only after the alert is answered, so here it still holds
            // false and the method returns true, which stops the default back navigation.
            if (result)
            {
                return false;
            }

            return true;
        }
    }
}
