/*
 * Popup page that shows an image and the first entry's value as a name, and on tap opens a
 * BiodataView built from the same list and image URL.
 */
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using BelbeVo.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVo.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpImageView : Rg.Plugins.Popup.Pages.PopupPage
    {
        public string PopImageUrl { get; set; } 
        public List<PersonalInfo> _biodata { get; set; }
        public PopUpImageView(List<PersonalInfo> data, string imageUrl)
        {
            InitializeComponent();
            PopImageUrl = imageUrl;
            this._biodata = data;
            popImage.Source = imageUrl;
            // The first entry supplies the displayed name, so an empty list throws here.
            PersonalInfo name = data[0];
            Name.Text = name.Value;
        }
        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Reuses the list and URL saved by the constructor.
            await Navigation.PushAsync(new BiodataView(this._biodata, PopImageUrl));
        }
    }
}
