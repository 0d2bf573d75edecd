/*
 * Bootstraps a Prism Xamarin.Forms app. RegisterTypes maps page names and service interfaces into
 * the container, and OnInitialized then sets the culture, icon fonts and App Center telemetry
 * before navigating to the first page. The navigation path only works because its page names are
 * registered in RegisterTypes.
 */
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
using GalteNix.Mobile.Repository;
using GalteNix.Mobile.Repository.Reminders;
using GalteNix.Mobile.Services.DrugPricing;
using GalteNix.Mobile.Services.Location;
using GalteNix.Mobile.Views;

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
            InitializeComponent ();

            // Setting the resource culture before any page loads makes localized strings resolve
            // in the device's language.
            AppResources.Culture = CrossMultilingual.Current.DeviceCultureInfo;

            // All three Font Awesome modules are chained so that icon controls can use solid,
            // regular and brand glyphs.
            Iconize.With (new FontAwesomeSolidModule ())
                   .With (new FontAwesomeRegularModule ())
                   .With (new FontAwesomeBrandsModule ());
            
            // Starts App Center analytics and crash reporting, with one key per platform in the
            // string.
            AppCenter.Start ("android={your-android-app-secret};ios={your-ios-app-secret};",
                              typeof (Analytics), typeof (Crashes));

            // This relative URI puts MainPage inside a NavigationPage, so both names must be
            // registered.
            await NavigationService.NavigateAsync("NavigationPage/MainPage");
        }

        /// <summary>
        /// The pages reached by name and the shared services; the platform initializer registers
        /// the reminder, message and maps services.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<NavigationPage>();
            containerRegistry.RegisterForNavigation<MainPage>();
            containerRegistry.RegisterForNavigation<LoadingPage>();
            containerRegistry.RegisterForNavigation<PrescriptionSettingsPage>();
            containerRegistry.RegisterForNavigation<PricePage>();
            containerRegistry.RegisterForNavigation<DrugStoreDetailPage>();
            containerRegistry.RegisterForNavigation<MapPage>();
            containerRegistry.RegisterForNavigation<AddReminderPage>();

            // As a singleton, one database instance is shared by every resolve, while the services
            // below get a new instance on each resolve.
            containerRegistry.RegisterSingleton<SyvoNixDatabase>();
            containerRegistry.Register<IReminderRepository, ReminderRepository>();
            containerRegistry.Register<ILocationService, LocationService>();
            containerRegistry.Register<IDrugPricingService, DrugPricingService>();
        }
    }
}
