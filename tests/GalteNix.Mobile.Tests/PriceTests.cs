/*
 * Drives the medicine price search against the local pricing server, as a user would. It covers
 * the cascading pickers on the prescription settings page, the quantity checks, and the two ways
 * of placing the user: the device location, whose nearest postal code is priced, or a typed zip
 * code. It also covers the sort menu and the store detail page, whose call and directions buttons
 * start Android intents or open the map page. The answer to the location question is queued on
 * Phone.AlertAnswers before the button that asks it is clicked, because the test thread cannot
 * answer a dialog afterwards.
 */
using System.Linq;
using Android.StandIn;
using GalteNix.Mobile.Helpers.DistanceCalculation;
using GalteNix.Mobile.ViewModels;
using GalteNix.Mobile.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace GalteNix.Mobile.Tests
{
    public class PriceTests : PricingTest
    {
        private const string MiamiZipCode = "33101";

        private static PricePageViewModel ViewModelOf(PricePage page) => (PricePageViewModel)page.BindingContext;

        /// <summary>
        /// Prices count as loaded only when the list is non-empty and the view model is no longer
        /// busy, so a half-finished search is not read.
        /// </summary>
        private static void WaitForPrices(PricePage page) =>
            Phone.RunUntil(() => ViewModelOf(page).DrugPricings.Count > 0 && !ViewModelOf(page).IsBusy);

        private static string[] LabelsOf(Page page) => page.Descendants().OfType<Label>().Select(label => label.Text).ToArray();

        [Fact]
        public void PickersCascadeAndTheTypedQuantityIsPriced()
        {
            var settings = OpenPrescriptionSettings("Lipitor");
            var pickers = settings.Descendants().OfType<Picker>().ToArray();
            // Picker order on the settings page is name, form, strength, quantity; choosing the
            // generic name and a strength refills the later pickers.
            Assert.Equal(new[] { "Lipitor (Brand)", "Atorvastatin (Generic)" }, pickers[0].Items);

            pickers[0].SelectedIndex = 1;
            pickers[2].SelectedIndex = 1;
            Assert.Equal(new[] { "10 mg", "20 mg", "40 mg" }, pickers[2].Items);
            Assert.Equal(new[] { "30.00", "90.00" }, pickers[3].Items);

            // The underlined label switches the quantity from the picker to a typed entry, which
            // is then the first Entry on the page.
            Tap(Find<Label>(settings, label => label.TextDecorations == TextDecorations.Underline));
            var quantity = Find<Entry>(settings);
            var findBestPrices = Find<Button>(settings);
            // A typed quantity of zero is refused with an alert before any search, so the test
            // waits for that alert and expects no navigation.
            quantity.Text = "0";
            findBestPrices.SendClicked();
            Phone.RunUntil(() => Phone.Alerts.Any());
            Assert.Equal("In order to proceed, please enter the Quantity value", Phone.Alerts.Single().Message);

            quantity.Text = "45";
            // Declining the location question leads to the price page's zip code search, which
            // prices the typed quantity 45 near Miami.
            Phone.AlertAnswers.Enqueue(false);
            findBestPrices.SendClicked();
            var prices = WaitFor<PricePage>();
            SearchZipCode(prices, MiamiZipCode);
            WaitForPrices(prices);
            TapRow(Find<ListView>(prices), ViewModelOf(prices).DrugPricings.First());

            var labels = LabelsOf(WaitFor<DrugStoreDetailPage>());
            // The detail page repeats the chosen drug in lower case along with its form, strength,
            // and quantity with two decimals.
            Assert.Contains("atorvastatin (generic)", labels);
            Assert.Contains("tablet", labels);
            Assert.Contains("20 mg", labels);
            Assert.Contains("45.00", labels);

            var split = OpenPrescriptionSettings("Prednisone").Descendants().OfType<Picker>().ToArray();
            split[1].SelectedIndex = 1;
            // For Prednisone, choosing the second form leaves the quantity picker empty, so the
            // search stops with the alert asking for a quantity.
            Assert.Empty(split[3].Items);
            Find<Button>(Screen).SendClicked();
            Phone.RunUntil(() => Phone.Alerts.Last().Message == "In order to proceed, please select the Quantity or enter manually");
        }

        [Fact]
        public void UsingTheLocationPricesNearItsZipCodeAndAsksOnce()
        {
            // A position in Miami; the geocoding stub turns it into the postal code of the nearest
            // gazetteer place within 0.2 degrees.
            Phone.LastKnownLocation = (25.7866, -80.1866);

            var prices = FindPrices("Lipitor", useLocation: true);

            var viewModel = ViewModelOf(prices);
            Assert.Equal("4 drug store(s) nearby", viewModel.DrugsCount);
            // Every store comes from a 331 zip code and at least one carries a distance in miles,
            // so pricing used the location's postal code.
            Assert.All(viewModel.DrugPricings, price => Assert.StartsWith("331", price.ZipCode));
            Assert.Contains(viewModel.DrugPricings, price => price.Distance.EndsWith(" mi"));
            Assert.False(viewModel.IsZipCodeSearchVisible);
            // Exactly one alert was shown, the location question; the zip search stays hidden and
            // no LoadingPage is left in the tab's stack.
            Assert.Equal(new[] { "Location Services" }, Phone.Alerts.Select(alert => alert.Title));
            var searchTab = (NavigationPage)MainPage.CurrentPage;
            Assert.DoesNotContain(searchTab.Navigation.NavigationStack, page => page is LoadingPage);

            // A second search from the settings page reaches prices without a new question,
            // because the first answer was stored.
            searchTab.PopAsync();
            Find<Button>(Screen).SendClicked();
            Phone.RunUntil(() => Screen is PricePage again && ViewModelOf(again).DrugPricings.Any());
            Assert.Single(Phone.Alerts);
        }

        [Fact]
        public void WithoutALocationThePricePageSearchesByZipCode()
        {
            var typed = FindPrices("Lipitor", useLocation: false);
            Assert.True(ViewModelOf(typed).IsZipCodeSearchVisible);
            Assert.Empty(ViewModelOf(typed).DrugPricings);

            // Clearing asked_user_location makes the app ask again. With no last known location,
            // it falls back to the zip search and explains why in an alert.
            Preferences.Set("asked_user_location", false);
            var unknown = FindPrices("Zocor", useLocation: true);
            Assert.True(ViewModelOf(unknown).IsZipCodeSearchVisible);
            Assert.Equal("It was not possible to get the device's location, you'll need to type a Zip Code.", Phone.Alerts.Last().Message);

            Preferences.Set("asked_user_location", false);
            // This location is expected to give no postal code, so the zip search is shown here
            // too.
            Phone.LastKnownLocation = (0.5, -30.0);
            Assert.True(ViewModelOf(FindPrices("Zocor", useLocation: true)).IsZipCodeSearchVisible);
        }

        [Fact]
        public void ZipCodeSearchFindsAndSortsPrices()
        {
            var prices = FindPrices("Lipitor", useLocation: false);
            var viewModel = ViewModelOf(prices);

            // An unknown zip code shows the view model's in-page alert message instead of prices.
            SearchZipCode(prices, "99999");
            Phone.RunUntil(() => viewModel.IsAlertMessageVisible);
            Assert.Equal("The given Zip Code couldn't be found", viewModel.AlertMessageBody);

            SearchZipCode(prices, "33132");
            WaitForPrices(prices);
            // Prices arrive ordered by price before any sort is chosen.
            Assert.Equal(viewModel.DrugPricings.OrderBy(price => price.Price), viewModel.DrugPricings);
            // Opens the sort menu by tapping the layout that holds the current sorting label,
            // picks an option, and waits until the label shows it.
            void SortBy(string option, string label)
            {
                Tap(Find<StackLayout>(prices, layout => layout.Children.OfType<Label>().Any(l => l.Text == viewModel.SortingLabel)));
                Tap(Find<Label>(prices, l => l.Text == option));
                Phone.RunUntil(() => viewModel.SortingLabel == label);
            }

            SortBy("Drug Store Name", "Drug Store Name");
            Assert.Equal(viewModel.DrugPricings.Select(p => p.Pharmacy).OrderBy(name => name), viewModel.DrugPricings.Select(p => p.Pharmacy));
            SortBy("Distance", "Distance");
            Assert.Equal(viewModel.DrugPricings.OrderBy(p => p.DistanceOrdering), viewModel.DrugPricings);
            // After the distance sort, the last store shows N/A, so a store without a distance
            // sorts after those with one.
            Assert.Equal("N/A", viewModel.DrugPricings.Last().Distance);
            SortBy("Price", "Price");
            Assert.Equal(viewModel.DrugPricings.OrderBy(p => p.Price), viewModel.DrugPricings);
        }

        [Fact]
        public void LocationMenuSwitchesBetweenZipCodeAndLocation()
        {
            Phone.LastKnownLocation = (25.7744, -80.1948);
            var prices = FindPrices("Lipitor", useLocation: true);
            // Switching to the zip code search stores false under using_gps_location; switching
            // back stores true and opens a new price page with prices.
            Tap(Find<Label>(prices, label => label.Text == "Type your zip code"));
            Assert.True(ViewModelOf(prices).IsZipCodeSearchVisible);
            Assert.False(Preferences.Get("using_gps_location", true));

            Tap(Find<Label>(prices, label => label.Text == "Use your location"));
            Phone.RunUntil(() => Screen is PricePage again && again != prices && ViewModelOf(again).DrugPricings.Any());
            Assert.True(Preferences.Get("using_gps_location", false));
        }

        [Fact]
        public void AStoreIsCalledAndShownOnTheMap()
        {
            Phone.LastKnownLocation = (25.7866, -80.1866);
            var prices = FindPrices("Lipitor", useLocation: true);
            TapRow(Find<ListView>(prices), ViewModelOf(prices).DrugPricings.Single(price => price.Pharmacy == "Flagler Street Drugs"));
            // The phone number is shown with a leading space, and the CALL button dials that same
            // text, as the tel: URI below shows.
            Assert.Contains(" 305-555-0102", LabelsOf(WaitFor<DrugStoreDetailPage>()));
            ((NavigationPage)MainPage.CurrentPage).PopAsync();
            var bayside = ViewModelOf(prices).DrugPricings.Single(price => price.Pharmacy == "Bayside Pharmacy");
            TapRow(Find<ListView>(prices), bayside);
            var detail = WaitFor<DrugStoreDetailPage>();
            Assert.Contains(" 305-555-0101", LabelsOf(detail));

            Find<Button>(detail, button => button.Text == "CALL").SendClicked();
            Assert.Equal("tel: 305-555-0101", Phone.StartedActivities.Single().Data.ToString());

            // With the permission prompt answered Granted, DIRECTIONS opens the map page with one
            // pin for the store, labelled in capitals.
            Phone.PermissionPromptAnswer = Android.Content.PM.Permission.Granted;
            Find<Button>(detail, button => button.Text == "DIRECTIONS").SendClicked();
            var map = WaitFor<MapPage>();
            var mapView = Find<Xamarin.Forms.GoogleMaps.Map>(map);
            var pin = mapView.Pins.Single();
            Assert.Equal("BAYSIDE PHARMACY", pin.Label);
            Assert.Equal((bayside.PharmacyLocation.Latitude, bayside.PharmacyLocation.Longitude), (pin.Position.Latitude, pin.Position.Longitude));
            var region = mapView.VisibleRegion;
            // The visible region must contain both the user's position and the pin: each lies no
            // farther from the region's centre than its radius, measured in miles.
            foreach (var (latitude, longitude) in new[] { (25.7866, -80.1866), (pin.Position.Latitude, pin.Position.Longitude) })
                Assert.True(GeoCodeCalc.CalcDistance(region.Center.Latitude, region.Center.Longitude, latitude, longitude, GeoCodeCalcMeasurement.Miles) <= region.Radius.Miles);

            // The tappable view in grid row 1 of the map page opens the maps app with a geo:
            // intent whose position is asserted below.
            Tap(Find<ContentView>(map, view => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any() && Grid.GetRow(view) == 1));
            Assert.StartsWith("geo:25.7757,-80.1879", Phone.StartedActivities.Last().Data.ToString());
        }
    
        /// <summary>
        /// Without the permission, DIRECTIONS shows Location Denied and stays on the detail page.
        /// Once it is granted, the Overtown store still gets Location not found and no map.
        /// </summary>
        [Fact]
        public void DirectionsNeedThePermissionAndAPlacedStore()
        {
            Phone.LastKnownLocation = (25.7866, -80.1866);
            var prices = FindPrices("Lipitor", useLocation: true);
            void Directions(string pharmacy, string alert)
            {
                TapRow(Find<ListView>(prices), ViewModelOf(prices).DrugPricings.Single(price => price.Pharmacy == pharmacy));
                var detail = WaitFor<DrugStoreDetailPage>();
                Find<Button>(detail, button => button.Text == "DIRECTIONS").SendClicked();
                Phone.RunUntil(() => Phone.Alerts.Last().Title == alert);
                Assert.Same(detail, Screen);
                ((NavigationPage)MainPage.CurrentPage).PopAsync();
            }

            Directions("Bayside Pharmacy", "Location Denied");
            Phone.PermissionPromptAnswer = Android.Content.PM.Permission.Granted;
            Directions("Overtown Community Pharmacy", "Location not found");
        }
    }
}
