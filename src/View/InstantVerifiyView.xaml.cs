/*
 * Builds a verification page that loads exam types and years from GenericRepository into two combo
 * boxes, keeps the code of whatever the user picks, and submits a candidate number, PIN and those
 * codes for instant verification. The constructor starts the load; the two selection handlers turn
 * the shown text back into codes held in examtypep and examyearp, and the button handler reads
 * those codes. A successful check opens CandidateResultView with the result. No connection or any
 * exception leads to an alert, and during loading it also leads to HomeCalView.
 */
using Newtonsoft.Json;
using Polly;
using Polly.Retry;
using Syncfusion.XForms.ComboBox;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using BelbeVo.Models;
using BelbeVo.Repository;
using XF.Material.Forms.UI.Dialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using Xamarin.Essentials;

namespace BelbeVo.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstantVerifiyView : ContentPage
    {
        /// <summary>
        /// Keeps the full records behind the exam-type combo, so that a selected text can be
        /// matched back to its val code.
        /// </summary>
        public ObservableCollection<GetBasicDetails> ExamType;
        public ObservableCollection<GetBasicDetails> ExamYear;
        /// <summary>
        /// Holds the val of the current exam type, or null until a selection is made or if no
        /// record matches the text.
        /// </summary>
        string examtypep { get; set; }
        string examyearp { get; set; }
        GenericRepository _genericRepository { get; set; }
        public InstantVerifiyView()
        {
            InitializeComponent();
            ExamType = new ObservableCollection<GetBasicDetails>();
            ExamYear = new ObservableCollection<GetBasicDetails>();
            _genericRepository = new GenericRepository();
            // Not awaited, so the page appears before the combos are filled. GetExamType catches
            // its own exceptions.
            GetExamType();
        }

        public async Task GetExamType()
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    // Disposing the loading dialog closes it, and the return inside the using
                    // still does this. The alert below therefore runs only when there is no
                    // connection.
                    using (await MaterialDialog.Instance.LoadingDialogAsync(message: "Please wait..."))
                    {


                        var result = await _genericRepository.GetExamType();
                        foreach (var item in result)
                        {
                            ExamType.Add(item);
                        }
                        // The combo shows only txt values, in the same order as ExamType, so the
                        // selection handlers must look the code up by text.
                        comboExamType.ComboBoxSource = ExamType.Select(v => v.txt).ToList();
                        var comboyear = await _genericRepository.GetDateYear();
                        foreach (var item in comboyear)
                        {
                            ExamYear.Add(item);
                        }
                        comboExamYear.ComboBoxSource = ExamYear.Select(v => v.txt).ToList();
                        return;
                    };
                }
                Vibrate();
                await MaterialDialog.Instance.AlertAsync("Please check your internet", "Error", "Got It");
                // Pushes HomeCalView on top of this page rather than popping back.
                await Navigation.PushAsync(new HomeCalView());
            }
            catch (Exception)
            {
                Vibrate();
                await MaterialDialog.Instance.AlertAsync("Server Unreachable", "Error", "Try-Again");
                await Navigation.PushAsync(new HomeCalView());
            }
        }

        private void ComboExamType_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            string type = comboExamType.SelectedItem.ToString();
            // Maps the shown text to its code. It gives null if no record has that text, and
            // SingleOrDefault throws if two records share it.
            examtypep = ExamType.Where(c => c.txt == type).Select(x=>x.val).SingleOrDefault();
        }
        private void ComboExamYear_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            string year = comboExamYear.SelectedItem.ToString();
            examyearp = ExamYear.Where(c => c.txt == year).Select(x =>x.val).SingleOrDefault();
        }

        /// <summary>
        /// Makes two vibrations in a row: the default one, then one lasting 0.4 seconds.
        /// </summary>
        public void Vibrate()
        {
            Vibration.Vibrate();
            var duration = TimeSpan.FromSeconds(0.4);
            Vibration.Vibrate(duration);
        }
        private async void MaterialButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The combined test mirrors the checks below; a candidate number must have
                // exactly 10 digits.
                if (string.IsNullOrEmpty(txtCadNumber.Text) || string.IsNullOrEmpty(txtPIN.Text) || txtPIN.Text.Length < 15 || txtCadNumber.Text.Length != 10 || comboExamType.SelectedIndex == -1 || comboExamYear.SelectedIndex == -1 || comboExamType.SelectedIndex == 0 || comboExamYear.SelectedIndex == 0)
                {
                    // Only the first failing check is reported. For example, an empty candidate
                    // number with a short PIN shows just the candidate-number message.
                    if (string.IsNullOrEmpty(txtCadNumber.Text))
                    {
                        Vibrate();
                        await MaterialDialog.Instance.SnackbarAsync("Candidate Number Cannot be empty", "Got It", 3000);
                        return;
                    }

                    if (txtCadNumber.Text.Length < 10)
                    {
                        Vibrate();
                        await MaterialDialog.Instance.SnackbarAsync("Candidate Number Cannot be less than 10 digits", "Got It", 3000);
                        return;
                    }
                    if (txtCadNumber.Text.Length > 10)
                    {
                        Vibrate();
                        await MaterialDialog.Instance.SnackbarAsync("Candidate Number Cannot be greater than 10 digits", "Got It", 3000);
                        return;
                    }
                    if (string.IsNullOrEmpty(txtPIN.Text))
                    {
                        Vibrate();
                        await MaterialDialog.Instance.SnackbarAsync("PIN Cannot be empty", "Got It", 3000);
                        return;
                    }
                    if (txtPIN.Text.Length < 15)
                    {
                        Vibrate();
                        await MaterialDialog.Instance.SnackbarAsync("PIN Cannot be less than 15 digits", "Got It", 3000);
                        return;
                    }
                    // Index 0 is rejected as well as -1, so the first entry loaded from the
                    // repository can never be submitted.
                    if (comboExamType.SelectedIndex == -1 || comboExamType.SelectedIndex == 0)
                    {
                        Vibrate();
                        await MaterialDialog.Instance.SnackbarAsync("Exam Type Cannot be empty", "Got It", 3000);
                        return;
                    }
                    if (comboExamYear.SelectedIndex == -1 || comboExamYear.SelectedIndex == 0)
                    {
                        Vibrate();
                        await MaterialDialog.Instance.SnackbarAsync("ExamYear Cannot be empty", "Got It", 3000);
                        return;
                    }
                    Vibrate();
                    await MaterialDialog.Instance.SnackbarAsync("ExamYear Cannot be empty", "Input Field Number Cannot be empty", 3000);
                    return;
                }

                if (CrossConnectivity.Current.IsConnected)
                {
                    using (await MaterialDialog.Instance.LoadingDialogAsync(message: "Please wait..."))
                    {
                        // Arguments go in this order: candidate number, year code, type code, type
                        // display text, PIN. Convert.ToInt32 turns a null code into 0, and a
                        // non-numeric code throws FormatException, which the catch reports as
                        // Server Unreachable.
                        var result = await _genericRepository.InstantVerification(txtCadNumber.Text, Convert.ToInt32(examyearp), Convert.ToInt32(examtypep), comboExamType.SelectedItem.ToString(),txtPIN.Text);
                        // A null result means the credentials were rejected. A non-null ErrorMsg
                        // is a message from the server, shown as is. Only a result with neither
                        // goes on to the result page.
                        if (result == null)
                        {
                            Vibrate();
                            await MaterialDialog.Instance.SnackbarAsync("Invalid Credentials to check result", "Got It", 3000);
                            return;
                        }
                        if (result.ErrorMsg != null)
                        {
                            Vibrate();
                            await MaterialDialog.Instance.AlertAsync(result.ErrorMsg, "Sorry", "Got It");
                            return;
                        }
                        await Navigation.PushAsync(new CandidateResultView(result));
                        return;
                    }    
                } 
                // Reached only when not connected, because every connected path returns inside the
                // using.
                Vibrate();
                await MaterialDialog.Instance.AlertAsync("Please check your internet", "Error", "Got It"); 
            }
            catch (Exception)
            {
                // Unlike the catch in GetExamType, this keeps the user on the page so they can try
                // again.
                Vibrate();
                await MaterialDialog.Instance.AlertAsync("Server Unreachable", "Error", "Try-Again");
            }
        }
    }
}
