/*
 * Fills a details page from an ordered list of PersonalInfo values plus an image source, then
 * dismisses the top popup.
 */
using System.Collections.Generic;
using BelbeVo.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVo.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BiodataView : ContentPage
	{
        public BiodataView(List<PersonalInfo> data, string imageUrl)
        {
            InitializeComponent();
            popImage.Source = imageUrl;
            // Reads by position, so data needs at least four entries in the order name, date of
            // birth, gender, centre.
            var name = data[0];
            var dateofBirth = data[1];
            var gender = data[2];
            var centre = data[3];

            Title = name.Value;
            Name.Text = name.Value;
            dob.Text = dateofBirth.Value;
            sex.Text = gender.Value;
            center.Text = centre.Value;
            // The pop is started but not awaited, so the constructor returns before it finishes.
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync().GetAwaiter();
        }
    }
}
