/*
 * Shows a scan result page with a candidate number, a photo, a personal-info list and a subject
 * grade grid, labelled as a server or certificate result by a constructor flag. The button handler
 * re-checks the stored code online, or a freshly scanned one when the stored code is the empty
 * string. It sends a PIN when no access token is saved, and otherwise makes the logged-in call. On
 * success it pushes a new instance of this page marked as a server result. Tapping the image opens
 * a popup built from the personal info and image URL saved at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Services;
using BelbeVo.Models;
using BelbeVo.Repository;
using XF.Material.Forms.UI.Dialogs;
using XF.Material.Forms.UI.Dialogs.Configurations;
using Plugin.Connectivity;
using XF.Material.Forms.UI;
using Syncfusion.SfDataGrid.XForms;

namespace BelbeVo.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QRResultView : ContentPage
    {
        /// <summary>
        /// Created at the end of the constructor and used only by the button handler for the online
        /// check.
        /// </summary>
        private GenericRepository _genericRepository { get; set; }
        /// <summary>
        /// Holds the code this page was built from. The empty string makes the button handler ask
        /// the scanning service for a new code instead.
        /// </summary>
        public string QR { get; set; }
        public string PopImageUrl { get; set; }
        /// <summary>
        /// Kept with the image URL so the tap handler can build the popup without the original scan
        /// result.
        /// </summary>
        public List<PersonalInfo> _biodata { get; set; }
        /// <summary>
        /// The members of check are read at once, so it must not be null. IsServer only decides the
        /// heading text, its colour and whether Msg is shown.
        /// </summary>
        public QRResultView(bool IsServer, ScanResultInfo check, string QRCode)
        {
            InitializeComponent();
            QR = QRCode;
            Title = "Result";
            PopImageUrl = check.fullImageUrl;
            _biodata = check.PersonalInfos;
            ImageUrl.Source = check.fullImageUrl;
            candNo.Text = check.candidateNumber;
            personallist.ItemsSource = check.PersonalInfos;
            subjectlist.ItemsSource = check.SubjGrade;
            subjectlist.GridStyle = new CustomStyle(); 
            // A server result hides Msg, while a certificate result shows it with a green heading
            // instead of a blue one.
            if (IsServer)
            {
                FromServer.Text = "VERIFIED SERVER RESULT";
                FromServer.TextColor = Color.Blue;
                Msg.IsVisible = false;
            }
            else
            {
                Msg.IsVisible = true;
                FromServer.Text = "CERTIFICATE RESULT";
                FromServer.TextColor = Color.Green;
            }
            _genericRepository = new GenericRepository();
        }

        /// <summary>
        /// The saved access token picks the path: PIN entry with scanitem when it is blank or
        /// whitespace, or scanaccessByLogin with no prompt otherwise. Both paths need a connection
        /// first.
        /// </summary>
        private async void MaterialButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(Settings.AccessToken))
                {
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        // The loading dialog stays open for the whole using block, covering the
                        // PIN prompt, any scan and the network call, and it closes on every return
                        // inside it.
                        using (await MaterialDialog.Instance.LoadingDialogAsync("Please wait..."))
                        {
                            // Numeric input on a dark background, used only for the PIN prompt.
                            var config = new MaterialInputDialogConfiguration {
                                InputType = MaterialTextFieldInputType.Numeric,
                                CornerRadius = 8,
                                BackgroundColor = Color.FromHex("#2c3e50"),
                                InputTextColor = Color.White,
                                InputPlaceholderColor = Color.White.MultiplyAlpha(0.6),
                                TintColor = Color.White,
                                TitleTextColor = Color.White,
                                MessageTextColor = Color.FromHex("#DEFFFFFF")
                               
                            };
                            string inputpin = await MaterialDialog.Instance.InputAsync("PIN Required", "To continue, please enter PIN to verify from SOLSATEC", configuration: config, inputPlaceholder: "Enter PIN", confirmingText: "Submit", dismissiveText: "Cancel");
                            // A null return means the dialog was cancelled, and nothing is checked.
                            // Any input shorter than 15 characters is rejected before the
                            // network call.
                            if (inputpin == null)
                            {
                                return;
                            }
                            if (inputpin.Length < 15)
                            {
                                Vibrate();
                                await MaterialDialog.Instance.SnackbarAsync("PIN Cannot be less than 15 digits", "Got It", 3000);
                            }
                            else
                            {
                                // Always true, so a successful check always opens a page labelled
                                // as a verified server result.
                                bool GoOnline = true;
                                phoneinfo getPhone = new phoneinfo();
                                string result = string.Empty;
                                // For example, a page opened with QR set to the empty string scans
                                // again here. A page opened from a successful check reuses that
                                // check's code.
                                if (QR == string.Empty)
                                {
                                    result = await DependencyService.Get<CodeScanningService>().ScanAsync();
                                }
                                else
                                {
                                    result = QR;
                                }
                                // An empty scan result skips the check without any message, and
                                // the loading dialog then closes.
                                if (result != string.Empty)
                                {
                                    // Sends the code, the entered PIN and the device id from
                                    // phoneinfo.
                                    ScanResultInfo getResult = await _genericRepository.scanitem(result, inputpin, getPhone.id, GoOnline);
                                    // A missing candidate number counts as a failed check, and the
                                    // returned ErrorMsg is shown instead of a new page.
                                    if (getResult.candidateNumber == null)
                                    {
                                        Vibrate();
                                        await MaterialDialog.Instance.AlertAsync(getResult.ErrorMsg, "Sorry", "Got It");
                                    }
                                    else
                                    {
                                        // Passing result as the QR code lets the new page re-check
                                        // the same code without another scan.
                                        await Navigation.PushAsync(new QRResultView(GoOnline, getResult, result));
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without a connection no dialog or scan is started, and only this alert
                        // is shown.
                        Vibrate();
                        await MaterialDialog.Instance.AlertAsync("Please check your internet", "Error", "Got It");
                    }
                }
                else
                {
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        using (await MaterialDialog.Instance.LoadingDialogAsync("Please wait..."))
                        {
                            bool GoOnline = true;
                            phoneinfo getPhone = new phoneinfo();
                            string result = string.Empty;
                            if (QR == string.Empty)
                            {
                                result = await DependencyService.Get<CodeScanningService>().ScanAsync();
                            }
                            else
                            {
                                result = QR;
                            }
                            if (result != string.Empty)
                            {
                                // Sends no PIN, only the code and the device id, and relies on the
                                // stored login.
                                ScanResultInfo getResult = await _genericRepository.scanaccessByLogin(result, getPhone.id, GoOnline);
                                if (getResult.candidateNumber == null)
                                {
                                    Vibrate();
                                    await MaterialDialog.Instance.AlertAsync(getResult.ErrorMsg, "Sorry", "Got It");
                                }
                                else
                                {
                                    await Navigation.PushAsync(new QRResultView(GoOnline, getResult, result));
                                }
                            }
                        }
                    }
                    else
                    {
                        Vibrate();
                        await MaterialDialog.Instance.AlertAsync("Please check your internet", "Error", "Got It");
                    }
                    
                }

            }
            catch (Exception ex)
            {
                // Any exception from the PIN prompt, scan, network call or navigation ends up here
                // and shows the same alert.
                Vibrate();
                await MaterialDialog.Instance.AlertAsync("Server Unreachable", "Error", "Try-Again");
            }
        }
        /// <summary>
        /// Starts the default vibration and then a 0.4-second one, so both calls run on each error.
        /// </summary>
        public void Vibrate()
        {
            Vibration.Vibrate();
            var duration = TimeSpan.FromSeconds(.4);

            Vibration.Vibrate(duration);

        }
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Uses the fields saved by the constructor, so the popup always shows the data
                // this page was built with.
                await PopupNavigation.Instance.PushAsync(new PopUpImageView(_biodata, PopImageUrl));
            }
            catch (Exception ex)
            {

                throw;
            }
        }
        
        /// <summary>
        /// Styles the subject grid with AliceBlue alternating rows, a blue resizing indicator and a
        /// red header border. Grid line visibility stays as in the base style.
        /// </summary>
        public class CustomStyle : DataGridStyle
        {
            public CustomStyle()
            {

            }
            public override GridLinesVisibility GetGridLinesVisibility()
            {
                return base.GetGridLinesVisibility();
            }

            public override Color GetAlternatingRowBackgroundColor()
            {
                return Color.AliceBlue;
            }

            public override Color GetResizingIndicatorColor()
            {
                return Color.Blue;
            }

            public override Color GetHeaderBorderColor()
            {
                return Color.Red;
            }
        }
    }
}
