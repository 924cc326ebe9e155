/*
 * Shows an online PIN purchase page in the embedded browser. Each time the page appears, it
 * reloads that fixed page and reads aloud a reminder that an active internet connection is needed.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XF.Material.Forms.UI;

namespace BelbeVo.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentView : ContentPage
    {
        public PaymentView()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            Browser.Source = "https://pins.example/verification/Verification/IndBuyPINOnline.aspx";
            await Xamarin.Essentials.TextToSpeech.SpeakAsync("Please Ensure you are connected to an Active Internet to complete this process");
        }
    }
}
