/*
 * Builds a read-only result page from one ResultInfo by showing its image, binding its personal
 * details and subject grades to two lists, and copying two or three lines of candidate text into
 * labels. The subject grid is styled by the nested CustomStyle.
 */
using System;
using BelbeVo.Models;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVo.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CandidateResultView : ContentPage
    {
        public CandidateResultView(ResultInfo check)
        {
            InitializeComponent();
            try
            {
                Title = "Result";
                ImageUrl.Source = check.fullImageUrl;
                personallist.ItemsSource = check.PersonalInfos;
                subjectlist.ItemsSource = check.SubjGrade;
                subjectlist.GridStyle = new CustomStyle();
                // Arrays shorter than three fill only info1 and info2. A length of 0 or 1 makes
                // the index throw.
                if (check.FullCandidateInformation.Length < 3)
                {
                    info1.Text = check.FullCandidateInformation[0];
                    info2.Text = check.FullCandidateInformation[1];
                }
                else 
                {
                    info1.Text = check.FullCandidateInformation[0];
                    info2.Text = check.FullCandidateInformation[1];
                    info3.Text = check.FullCandidateInformation[2];
                }
               

            }

            catch (Exception)
            {
                // Any failure, including a null field on check, reaches the caller unchanged, so
                // the page is never built.
                throw;
            }




        }

        /// <summary>
        /// Overrides only colours; grid lines keep the base setting.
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
