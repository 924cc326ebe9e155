/*
 * Builds the home view once, makes it the root of a navigation stack used as MainPage, and on
 * start awaits that same instance's SpeakNowDefaultSettings.
 */
using BelbeVo.View;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        readonly HomeCalView _home;

        public App()
        {
            InitializeComponent();
            _home = new HomeCalView();
            MainPage = new NavigationPage(_home);
        }

        protected override async void OnStart()
        {
            await _home.SpeakNowDefaultSettings();
        }
    }
}
