using Prism;
using Prism.Ioc;
using Xamarin.Forms;
using GalteNix.Mobile.Resx;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Multilingual;
using Plugin.Iconize;
using Plugin.Iconize.Fonts;

namespace GalteNix.Mobile
{
    public partial class App
    {
        public App () : this(null)
        {
        }

        public App(IPlatformInitializer initializer) : base(initializer)
        {
        }

        protected override async void OnInitialized ()
        {
            // Loads the App.xaml styles that pages look up by key.
            InitializeComponent ();

            // Set before navigating so pages created below read localized strings in the device's
            // language.
            AppResources.Culture = CrossMultilingual.Current.DeviceCultureInfo;

            // Registered before the first page loads so its icon labels can resolve these fonts.
            Iconize.With (new FontAwesomeSolidModule ())
                   .With (new FontAwesomeRegularModule ())
                   .With (new FontAwesomeBrandsModule ());
            
            AppCenter.Start ("android={your-android-app-secret};ios={your-ios-app-secret};",
                              typeof (Analytics), typeof (Crashes));

            await NavigationService.NavigateAsync("NavigationPage/MainPage");
        }
    }
}
