/*
 * Checks a scanned QR code against a remote service through GenericRepository.scanitem, in one of
 * two flows. The PIN flow asks for a PIN of at least 15 characters and later sends it with
 * GoOnline true. The tap flow scans with an empty PIN and GoOnline false. Both flows need a
 * network connection, set the shared barcode picker to read QR codes from the user-facing camera,
 * attach one DidScan handler and start scanning. The handler takes the first new code into the
 * static message field, calls the repository on the main thread, and then shows the returned
 * ErrorMsg or pushes QRResultView.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XF.Material.Forms.UI.Dialogs;
using BelbeVo.Repository;
using Xamarin.Essentials;
using BelbeVo.Models;
using XF.Material.Forms.UI.Dialogs.Configurations;
using Scandit.BarcodePicker.Unified.Abstractions;
using Scandit.BarcodePicker.Unified;

namespace BelbeVo.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QRScanView : ContentPage
    {
        private static bool _IsFirstLogin = true;
        /// <summary>
        /// Static, so every instance of the page shares it. It holds the data of the latest scanned
        /// code and is overwritten on each scan before the repository call reads it.
        /// </summary>
        private static string message = "";
        /// <summary>
        /// Static handoff of the entered PIN from MaterialButton_Clicked to OnDidPinScan, so the
        /// PIN dialog must finish before that handler fires.
        /// </summary>
        private static string input = "";
        /// <summary>
        /// Created once per page in the constructor and used by both scan handlers for the server
        /// check.
        /// </summary>
        private GenericRepository _genericRepository { get; set; }
        public QRScanView()
        {
            InitializeComponent();
            _genericRepository = new GenericRepository();
        }

        /// <summary>
        /// Starts the PIN flow: check connectivity, ask for the PIN, validate its length, then arm
        /// the picker with OnDidPinScan.
        /// </summary>
        private async void MaterialButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                {
                    using (await MaterialDialog.Instance.LoadingDialogAsync(message: "Please wait..."))
                    {
                        var configpin = new MaterialInputDialogConfiguration
                        {
                            InputType = XF.Material.Forms.UI.MaterialTextFieldInputType.Telephone,
                            CornerRadius = 8,
                            BackgroundColor = Color.FromHex("#2c3e50"),
                            InputTextColor = Color.White,
                            InputPlaceholderColor = Color.White.MultiplyAlpha(0.6),
                            TintColor = Color.White,
                            TitleTextColor = Color.White,
                            MessageTextColor = Color.FromHex("#DEFFFFFF"),
                        };
                        // The Telephone input type only picks the keyboard, so the length check
                        // below is the only validation of the text.
                        input = await MaterialDialog.Instance.InputAsync(title: "PIN Required", message: "To continue, please enter PIN to verify from SOLSATEC", inputText: null, inputPlaceholder: "Enter PIN", confirmingText: "Submit", dismissiveText: "Cancel", configuration: configpin);
                        // A null result is treated as the dialog being dismissed, and the method
                        // returns without scanning.
                        if (input == null)
                        {
                            return;
                        }
                        
                        // Length is counted in characters. For example, a 14-character entry gets
                        // the snackbar and no scan, while 15 or more characters start the camera.
                        if(input.Length < 15)
                        {
                            Vibrate();
                            await MaterialDialog.Instance.SnackbarAsync(message: "PIN Cannot be less than 15 digits", actionButtonText: "Got It", msDuration: 3000);
                            return;
                        }else
                        {
                            var settings = ScanditService.BarcodePicker.GetDefaultScanSettings();
                            settings.CameraPositionPreference = CameraPosition.UserFacing;
                            settings.EnableSymbology(Symbology.Qr, true);
                            // The handler is attached before scanning starts so the first
                            // recognized code is not missed. It is detached again inside the
                            // main-thread callback of OnDidPinScan. Handlers left by an abandoned
                            // scan are detached first, so one scan runs one check.
                            ScanditService.BarcodePicker.DidScan -= OnDidPinScan;
                            ScanditService.BarcodePicker.DidScan -= OnDidScan;
                            ScanditService.BarcodePicker.DidScan += OnDidPinScan;
                            await ScanditService.BarcodePicker.ApplySettingsAsync(settings);
                            await ScanditService.BarcodePicker.StartScanningAsync(false);
                        }
                       
                    }
                }
                else
                {
                    Vibrate();
                    await MaterialDialog.Instance.AlertAsync(message: "Please check your internet", title: "Error", acceptButtonText: "Got It");
                }
            }
            catch (Exception)
            {
                Vibrate();
                await MaterialDialog.Instance.AlertAsync(message: "The document you scanned is not a valid SOLSATEC Certificate", title: "Error", acceptButtonText: "Got It");
            }
        }

        /// <summary>
        /// Runs when the picker recognizes codes during a PIN-flow scan, and sends the code with
        /// the stored PIN and GoOnline true.
        /// </summary>
        private async void OnDidPinScan(ScanSession session)
        {
            // Copies the static PIN at callback time, so the queued lambda uses this value even if
            // input changes later.
            var inputpin = input;
            var GoOnline = true;
            // Its id is sent to the repository with the code and the PIN.
            var getPhone = new phoneinfo();
            // The loading dialog is created through the main thread because this callback comes
            // from the picker. It is disposed as soon as this using block ends, before the queued
            // server call runs.
            using (await Device.InvokeOnMainThreadAsync(() => MaterialDialog.Instance.LoadingDialogAsync(message: "Please wait...")))
            {
                // Only the first newly recognized code is used, and any other codes in the same
                // session callback are ignored.
                message = session.NewlyRecognizedCodes.First().Data;

                // Queued, not awaited. The server call and navigation run after this method has
                // already stopped the session, which is why the lambda opens its own loading
                // dialog.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        if (message != string.Empty)
                        {
                            using (await MaterialDialog.Instance.LoadingDialogAsync(message: "Please wait..."))
                            {
                                var getResult = await _genericRepository.scanitem(message, inputpin, getPhone.id, GoOnline);
                                // A null candidateNumber is the failure signal, and then ErrorMsg
                                // from the same result is shown instead of navigating.
                                if(getResult.candidateNumber == null)
                                {
                                    Vibrate();
                                    await MaterialDialog.Instance.AlertAsync(message: getResult.ErrorMsg, title: "Sorry", acceptButtonText: "Got It");
                                }
                                else
                                {
                                    await Navigation.PushAsync(new QRResultView(GoOnline, getResult, message));
                                }
                            }
                        }
                        else
                        {
                            Vibrate();
                            await MaterialDialog.Instance.AlertAsync(message: "QR Code Not Scanned", title: "Sorry", acceptButtonText: "Got It");
                        }
                    }
                    catch (Exception)
                    {
                        Vibrate();
                        await MaterialDialog.Instance.AlertAsync(message: "Server Unreachable", title: "Error", acceptButtonText: "Try-Again");
                    }

                    // Runs after success, failure or exception alike, so this handler never stays
                    // attached for a later scan.
                    ScanditService.BarcodePicker.DidScan -= OnDidPinScan;
                });
                // Stops the session right after the main-thread work is queued, while that work
                // may still be pending.
                session.StopScanning();
            }
        }

        /// <summary>
        /// Starts the default vibration and then a 0.4-second one, as feedback before each error
        /// alert or snackbar.
        /// </summary>
        public void Vibrate()
        {
            Vibration.Vibrate();
            var duration = TimeSpan.FromSeconds(0.4);
            Vibration.Vibrate(duration);
        }

        /// <summary>
        /// Starts the scan without a PIN: check connectivity, then arm the picker with OnDidScan.
        /// No input dialog comes first.
        /// </summary>
        private async void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {

            try
            {
                if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                {
                    using (await MaterialDialog.Instance.LoadingDialogAsync(message: "Please wait..."))
                    {
                        var settings = ScanditService.BarcodePicker.GetDefaultScanSettings();
                        settings.CameraPositionPreference = CameraPosition.UserFacing;
                        settings.EnableSymbology(Symbology.Qr, true);
                        // Handlers left by an abandoned scan are detached first, so one scan
                        // runs one check.
                        ScanditService.BarcodePicker.DidScan -= OnDidPinScan;
                        ScanditService.BarcodePicker.DidScan -= OnDidScan;
                        ScanditService.BarcodePicker.DidScan += OnDidScan;
                        await ScanditService.BarcodePicker.ApplySettingsAsync(settings);
                        await ScanditService.BarcodePicker.StartScanningAsync(false);
                    }
                }
                else
                {
                    Vibrate();
                    await MaterialDialog.Instance.AlertAsync(message: "Please check your internet", title: "Error", acceptButtonText: "Got It");
                }

            }
            catch (Exception ex)
            {
                Vibrate();
                await MaterialDialog.Instance.AlertAsync(message: "The document you scanned is not a valid SOLSATEC Certificate", title: "Error", acceptButtonText: "Got It");
            }

        }


        /// <summary>
        /// Runs when the picker recognizes codes in the tap flow, and sends the code with an empty
        /// PIN and GoOnline false.
        /// </summary>
        private async void OnDidScan(ScanSession session)
        {
            // An empty PIN and GoOnline false go to the same scanitem call that the PIN flow uses.
            string inputpin = string.Empty;
            var GoOnline = false;
            var getPhone = new phoneinfo();

            using (await Device.InvokeOnMainThreadAsync(() => MaterialDialog.Instance.LoadingDialogAsync(message: "Please wait...")))
            {
                message = session.NewlyRecognizedCodes.First().Data;
                // Here the session is stopped before the main-thread work is queued, so the picker
                // halts before the repository call begins.
                session.StopScanning();
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        if (message != string.Empty)
                        {
                            using (await MaterialDialog.Instance.LoadingDialogAsync(message: "Please wait..."))
                            {
                                var getResult = await _genericRepository.scanitem(message, inputpin, getPhone.id, GoOnline);
                                if (getResult.candidateNumber == null)
                                {
                                    Vibrate();
                                    await MaterialDialog.Instance.AlertAsync(message: getResult.ErrorMsg, title: "Sorry", acceptButtonText: "Got It");
                                }
                                else
                                {
                                    // A further loading dialog covers the detach and the
                                    // navigation to the result page.
                                    using (await MaterialDialog.Instance.LoadingDialogAsync(message: "Please wait..."))
                                    {
                                        // Detaches before the push, so a scan that fires while the
                                        // result page opens does not reach this handler.
                                        ScanditService.BarcodePicker.DidScan -= OnDidScan;
                                        await Navigation.PushAsync(new QRResultView(GoOnline, getResult, message));
                                    }
                                }
                            }
                        }
                        else
                        {
                            Vibrate();
                            await MaterialDialog.Instance.AlertAsync(message: "QR Code Not Scanned", title: "Sorry", acceptButtonText: "Got It");
                        }
                    }
                    catch (Exception)
                    {
                        Vibrate();
                        await MaterialDialog.Instance.AlertAsync(message: "Server Unreachable", title: "Error", acceptButtonText: "Try-Again");
                    }

                    // Detaches again for the failure and exception paths. After a success this
                    // second removal does nothing, because removing a delegate that is not
                    // attached leaves the event unchanged.
                    ScanditService.BarcodePicker.DidScan -= OnDidScan;
                });


            }
        }
    }
}
