/*
 * Home page for looking up exam results. The constructor starts loading exam types and years into
 * two combo boxes without waiting for them. The selection handlers map each chosen display text
 * back to its value in examtypep and examyearp. The submit button checks the candidate number and
 * both selections, then asks the repository for either an admin or an individual result and opens
 * CandidateResultView. Other taps sign out, open the profile or FAQ page, or start a QR scan. The
 * scan's OnDidScan callback sends the scanned text to the repository and opens QRResultView.
 */
using System;
using Syncfusion.XForms;
using Syncfusion.XForms.ComboBox;
using System.Threading.Tasks;
using XF.Material.Forms.UI.Dialogs;
using BelbeVo.View;
using BelbeVo.Models;
using System.Collections.ObjectModel;
using BelbeVo.Repository;
using System.Security.Cryptography.X509Certificates;
using System.Linq;
using static ImageCircle.Forms.Plugin.Abstractions.CircleImage;
using Xamarin.Essentials;
using Plugin.Connectivity;
using Scandit.BarcodePicker.Unified;
using Scandit.BarcodePicker.Unified.Abstractions;
using Xamarin.Forms;

using static Xamarin.Essentials.Permissions;
using Rg.Plugins.Popup.Services;

namespace BelbeVo.View
{
    public partial class HomeView : ContentPage
    {
        #region Operations
        /// <summary>
        /// Holds the val of the ExamType entry whose txt matches the combo selection. It stays null
        /// until ComboExamType_SelectionChanged runs, and Convert.ToInt32 then turns null into 0.
        /// </summary>
        string examtypep { get; set; }
        string examyearp { get; set; }
        /// <summary>
        /// Filled once by GetExamType. The combo source is built from these entries' txt in the
        /// same order, so combo index i shows ExamType[i].
        /// </summary>
        public ObservableCollection<GetBasicDetails> ExamType;
        public ObservableCollection<GetBasicDetails> ExamYear;
        GenericRepository _genericRepository { get; set; }
        public bool _IsAdmin { get; set; }
        /// <summary>
        /// IsAdmin decides whether submit calls CheckResult or CheckResultIndividual, and it is
        /// passed on to ProfileView.
        /// </summary>
        public HomeView(bool IsAdmin)
        {
            InitializeComponent();
            this._IsAdmin = IsAdmin;
            Username.Text = Settings.Username;
            this.ExamType = new ObservableCollection<GetBasicDetails>();
            this.ExamYear = new ObservableCollection<GetBasicDetails>();
            _genericRepository = new GenericRepository();
            // The task is not awaited, so the page appears before loading finishes. GetExamType
            // catches its own exceptions, so none reach the constructor.
            GetExamType().GetAwaiter();

        }
        /// <summary>
        /// Checks connectivity first. Then, under one loading dialog, it fetches types and years
        /// one after the other. If GetDateYear throws after the types were loaded, the type combo
        /// stays filled and the catch shows "Server Unreachable".
        /// </summary>
        public async Task GetExamType()
        {

            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    using (await MaterialDialog.Instance.LoadingDialogAsync(message: "Please wait..."))
                    {
                        var examTypes = await this._genericRepository.GetExamType();
                        foreach (var item in examTypes)
                        {
                            this.ExamType.Add(item);
                        }
                        // ToList takes a snapshot, so later changes to ExamType do not reach the
                        // combo box.
                        comboExamType.ComboBoxSource = this.ExamType.Select(v => v.txt).ToList<string>();
                        var examYears = await this._genericRepository.GetDateYear();
                        foreach (var item in examYears)
                        {
                            this.ExamYear.Add(item);
                        }
                        comboExamYear.ComboBoxSource = this.ExamYear.Select(v => v.txt).ToList<string>();
                    }
                }
                else
                {
                    this.Vibrate();
                    await MaterialDialog.Instance.AlertAsync("Please check your internet", "Error logging you in", "Got It");
                }
            }
            catch (Exception ex)
            {
                Vibrate();
                await MaterialDialog.Instance.AlertAsync("Server Unreachable", "Error", "Try-Again");
            }
        }
        /// <summary>
        /// Validates the form and then fetches the result for the entered candidate number, chosen
        /// exam type and chosen exam year.
        /// </summary>
        private async void MaterialButton_Clicked(object sender, EventArgs e)
        {
            try
            {

                // The number must be exactly 10 characters. Both combos must have an index of 1 or
                // more, so index 0 counts as no selection just like -1.
                if (string.IsNullOrEmpty(txtcadnum.Text) ||
                       comboExamType.SelectedIndex == -1 || comboExamYear.SelectedIndex == -1 ||
                        comboExamType.SelectedIndex == 0 || comboExamYear.SelectedIndex == 0 ||
                        txtcadnum.Text.Length < 10 || txtcadnum.Text.Length > 10
                        )
                {
                    // Only one snackbar is shown, picked in this order: empty number, too short,
                    // too long, exam type, exam year. For example, a 9-character number with no
                    // type chosen only reports the length.
                    if (string.IsNullOrEmpty(txtcadnum.Text))
                    {

                        this.Vibrate();
                        await MaterialDialog.Instance.SnackbarAsync("Candidate Number Cannot be empty", "Got It", TimeSpan.FromMilliseconds(3000));
                    }
                    else if (txtcadnum.Text.Length < 10)
                    {

                        this.Vibrate();
                        await MaterialDialog.Instance.SnackbarAsync("Candidate Number Cannot be less than 10 digits", "Got It", TimeSpan.FromMilliseconds(3000));
                    }
                    else if (txtcadnum.Text.Length > 10)
                    {

                        this.Vibrate();
                        await MaterialDialog.Instance.SnackbarAsync("Candidate Number Cannot be greater than 10 digits", "Got It", TimeSpan.FromMilliseconds(3000));
                    }

                    else if (comboExamType.SelectedIndex == -1 || comboExamType.SelectedIndex == 0)
                    {
                        this.Vibrate();
                        await MaterialDialog.Instance.SnackbarAsync("Exam Type Cannot be empty", "Got It", TimeSpan.FromMilliseconds(3000));
                    }
                    else if (comboExamYear.SelectedIndex == -1 || comboExamYear.SelectedIndex == 0)
                    {
                        this.Vibrate();
                        await MaterialDialog.Instance.SnackbarAsync("ExamYear Cannot be empty", "Got It", TimeSpan.FromMilliseconds(3000));
                    }
                    else
                    {

                        this.Vibrate();
                        await MaterialDialog.Instance.SnackbarAsync("ExamYear Cannot be empty", "Input Field Number Cannot be empty", TimeSpan.FromMilliseconds(3000));
                    }

                }
                else
                {
                    using (await MaterialDialog.Instance.LoadingDialogAsync(message: "Please wait..."))
                    {
                        // Convert.ToInt32 turns a val of "2019" into 2019. A non-numeric val
                        // throws FormatException, which the outer catch reports as "Unable to get
                        // Candidate result".
                        var examYear = Convert.ToInt32(examyearp);
                        var examType = Convert.ToInt32(examtypep);

                        if (this._IsAdmin == true)
                        {
                            // 0- for admin
                            if (CrossConnectivity.Current.IsConnected)
                            {
                                // Sends the raw number, the numeric year and type, the type's
                                // display text and the session id. Guid.Parse throws if
                                // Settings.clientSessionId is not a GUID, which also ends in the
                                // catch.
                                var result = await _genericRepository.CheckResult(txtcadnum.Text, examYear, examType, comboExamType.SelectedItem.ToString(), Guid.Parse(Settings.clientSessionId));
                                // Three outcomes: a null result means invalid credentials, a set
                                // ErrorMsg is shown as an alert, and anything else opens the
                                // result page.
                                if (result == null)
                                {
                                    this.Vibrate();
                                    await MaterialDialog.Instance.SnackbarAsync("Invalid Credentials to check result", "Got It", TimeSpan.FromMilliseconds(3000));
                                }
                                else
                                {
                                    if (result.ErrorMsg != null)
                                    {
                                        this.Vibrate();
                                        await MaterialDialog.Instance.AlertAsync(result.ErrorMsg, "Sorry", "Got It");
                                    }
                                    else
                                    {
                                        // The push happens inside the using block, so the loading
                                        // dialog closes only after navigation completes.
                                        await Navigation.PushAsync(new CandidateResultView(result));
                                    }

                                }

                            }
                            else
                            {
                                this.Vibrate();
                                await MaterialDialog.Instance.AlertAsync("Please check your internet", "Error", "Got It");
                            }
                        }
                        else
                        {
                            //1- for individual
                            if (CrossConnectivity.Current.IsConnected)
                            {
                                // Same call shape as the admin branch, but it goes to the
                                // repository's individual lookup.
                                var result = await _genericRepository.CheckResultIndividual(txtcadnum.Text, examYear, examType, comboExamType.SelectedItem.ToString(), Guid.Parse(Settings.clientSessionId));
                                if (result == null)
                                {
                                    this.Vibrate();
                                    await MaterialDialog.Instance.SnackbarAsync("Invalid Credentials to check result", "Got It", TimeSpan.FromMilliseconds(3000));
                                }
                                else
                                {


                                    if (result.ErrorMsg != null)
                                    {
                                        this.Vibrate();
                                        await MaterialDialog.Instance.AlertAsync(result.ErrorMsg, "Sorry", "Got It");
                                    }
                                    else
                                    {

                                        await Navigation.PushAsync(new CandidateResultView(result));
                                    }

                                }

                            }
                            else
                            {
                                this.Vibrate();
                                await MaterialDialog.Instance.AlertAsync("Please check your internet", "Error", "Got It");
                            }
                        }

                    }
                }

            }
            catch (Exception ex)
            {

                this.Vibrate();
                await MaterialDialog.Instance.AlertAsync("Unable to get Candidate result", "Sorry", "Re-Try");
            }

        }

        /// <summary>
        /// Returning true swallows the hardware back button, so the user leaves this page only
        /// through its own taps, such as sign out.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
        /// <summary>
        /// Vibrates twice: first for the default duration, then for 0.4 seconds.
        /// </summary>
        public void Vibrate()
        {
            Vibration.Vibrate();
            var duration = TimeSpan.FromSeconds(.4);
            Vibration.Vibrate(duration);
        }
        #endregion

        #region Button's Click Event
        /// <summary>
        /// Sign out tap. The token, email and username are cleared before the server call, so they
        /// stay cleared even when signOut fails or throws. clientSessionId is not cleared and is
        /// still read for the call.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    using (await MaterialDialog.Instance.LoadingDialogAsync(message: "Please wait..."))
                    {
                        Settings.AccessToken = "";
                        Settings.Email = "";
                        Settings.Username = "";
                        var finalresult = await this._genericRepository.signOut(Guid.Parse(Settings.clientSessionId));
                        // Only a valid of "1" counts as success. Any other value shows the
                        // server's output text.
                        if (finalresult.valid == "1")
                        {
                            // The 5-second wait runs while the loading dialog is still open, so
                            // the user sees it for at least that long before HomeCalView is
                            // pushed.
                            await Task.Delay(5000);
                            await Navigation.PushAsync(new HomeCalView());
                        }
                        else
                        {
                            this.Vibrate();
                            await MaterialDialog.Instance.SnackbarAsync(finalresult.output, "Got It", TimeSpan.FromMilliseconds(3000));
                        }
                    }
                }
                else
                {
                    Vibrate();
                    await MaterialDialog.Instance.AlertAsync("Please check your internet", "Error", "Got It");
                }
            }
            catch (Exception ex)
            {
                Vibrate();
                await MaterialDialog.Instance.AlertAsync("Server Unreachable", "Error", "Try-Again");
            }
        }

        /// <summary>
        /// Maps the chosen display text back to its val. SingleOrDefault gives null when no entry
        /// matches and throws when two entries share the same txt.
        /// </summary>
        private void ComboExamType_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            var type = comboExamType.SelectedItem.ToString();
            examtypep = this.ExamType.Where(c => c.txt == type)
                      .Select(x => x.val).SingleOrDefault();
        }

        /// <summary>
        /// Same mapping as the exam type handler, using the ExamYear list.
        /// </summary>
        private void ComboExamYear_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            var year = comboExamYear.SelectedItem.ToString();
            examyearp = this.ExamYear.Where(c => c.txt == year)
                      .Select(x => x.val).SingleOrDefault();
        }
        #endregion

        #region QR-Code and other buttons' click
        /// <summary>
        /// Opens the profile page and passes on the admin flag.
        /// </summary>
        private async void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ProfileView(this._IsAdmin));
        }

        private async void TapGestureRecognizer_Tapped_2(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new FAQView());
           
        }

        /// <summary>
        /// This field is static, so it is shared by every HomeView instance. It holds the data of
        /// the last scanned code, and OnDidScan passes it to the repository and to QRResultView.
        /// </summary>
        static string message = "";
        /// <summary>
        /// Sets up the scanner: the world-facing camera with QR symbology enabled. The settings are
        /// applied before scanning starts, so scanning begins with them in place. Any exception
        /// here shows the certificate alert, even one unrelated to the scanned document.
        /// </summary>
        private async void TapGestureRecognizer_Tapped_3(object sender, EventArgs e)
        {

            try
            {

                if (CrossConnectivity.Current.IsConnected)
                {

                    using (await MaterialDialog.Instance.LoadingDialogAsync(message: "Please wait..."))
                    {

                        var settings = ScanditService.BarcodePicker.GetDefaultScanSettings();
                        settings.CameraPositionPreference = CameraPosition.WorldFacing;
                        settings.EnableSymbology(Symbology.Qr, true);

                        // A subscription left by an earlier tap is removed first, so repeated
                        // taps before a scan still run the handler once for one scan.
                        ScanditService.BarcodePicker.DidScan -= OnDidScan;
                        ScanditService.BarcodePicker.DidScan += OnDidScan;

                        await ScanditService.BarcodePicker.ApplySettingsAsync(settings);
                        await ScanditService.BarcodePicker.StartScanningAsync();


                    }
                }
                else
                {
                    this.Vibrate();
                    await MaterialDialog.Instance.AlertAsync("Please check your internet", "Sorry", "Got It");
                }


            }
            catch (Exception ex)
            {
                Vibrate();
                await MaterialDialog.Instance.AlertAsync("The document you scanned is not a valid SOLSATEC Certificate", "Sorry", "Got It");
            }



        }

        /// <summary>
        /// Scanner callback. It takes the data of the first newly recognized code and sends it with
        /// an empty pin, GoOnline false and the phone id.
        /// </summary>
        private async void OnDidScan(ScanSession session)
        {
            string inputpin = string.Empty;
            bool GoOnline = false;
            phoneinfo getPhone = new phoneinfo();
            message = session.NewlyRecognizedCodes.First().Data;

            // Opens the loading dialog on the main thread. BeginInvokeOnMainThread only queues the
            // lambda and returns, so this dialog is disposed before the queued repository call
            // runs. The lambda opens its own dialog only around navigation.
            using (await Device.InvokeOnMainThreadAsync(() => MaterialDialog.Instance.LoadingDialogAsync(message: "Please wait...")))
            {

                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        // An empty code skips the API call and shows "QR Code Not Scanned"
                        // instead.
                        if (message != string.Empty)
                        {
                            //call api

                            //if it has a candidate number then proceed to show the result else show error
                            var getResult = await _genericRepository.scanitem(message, inputpin, getPhone.id, GoOnline);

                            // A null candidateNumber means the scan did not resolve to a result,
                            // and the repository's ErrorMsg is shown instead.
                            if (getResult.candidateNumber == null)
                            {
                                Vibrate();
                                await MaterialDialog.Instance.AlertAsync(getResult.ErrorMsg, "Sorry", "Got It");
                            }
                            else
                            {
                                using (await MaterialDialog.Instance.LoadingDialogAsync(message: "Please wait..."))
                                {
                                    // Unsubscribes before pushing so that no later scan fires
                                    // while the result page opens.
                                    ScanditService.BarcodePicker.DidScan -= OnDidScan;
                                    await Navigation.PushAsync(new QRResultView(GoOnline, getResult, message));
                                }
                            }

                        }
                        else
                        {
                            Vibrate();
                            await MaterialDialog.Instance.AlertAsync("QR Code Not Scanned", "Sorry", "Got It");
                        }
                    }
                    catch (Exception)
                    {
                        Vibrate();
                        await MaterialDialog.Instance.AlertAsync("Server Unreachable", "Error", "Try-Again");
                    }
                    // Unsubscribes after every outcome of the lambda, including errors. Each tap
                    // therefore handles one scan, and tapping again subscribes anew.
                    ScanditService.BarcodePicker.DidScan -= OnDidScan;

                });

            }

            // Runs right after the lambda is queued, not after it finishes, so scanning stops
            // while the lookup is still pending.
            session.StopScanning();
        }

        #endregion

    }
}
