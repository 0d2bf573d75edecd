using System.Linq;
using Android.StandIn;
using GalteNix.Mobile.Services.DrugPricing;
using GalteNix.Mobile.ViewModels;
using GalteNix.Mobile.Views;
using Microsoft.AspNetCore.Builder;
using PricingServer;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GalteNix.Mobile.Tests
{
    /// <summary>
    /// Starts the pricing server stand-in on a free loopback port and points the app's settings
    /// at it; the helpers walk the search as a person does.
    /// </summary>
    public abstract class PricingTest : PhoneTest
    {
        protected const string ApiKey = "test-key";
        private readonly WebApplication _server;

        protected PricingTest()
        {
            _server = PricingServerApp.Create(new[] { "--urls", "http://127.0.0.1:0", "--ApiKey", ApiKey });
            _server.StartAsync().GetAwaiter().GetResult();
            Preferences.Set(DrugPricingService.BaseAddressKey, _server.Urls.Single() + "/");
            Preferences.Set(DrugPricingService.ApiKeyKey, ApiKey);
        }

        /// <summary>
        /// Stops the server off the phone's main thread, whose queue does not run meanwhile.
        /// </summary>
        protected void StopServer() => System.Threading.Tasks.Task.Run(() => _server.StopAsync()).Wait();

        public override void Dispose()
        {
            _server.DisposeAsync().AsTask().GetAwaiter().GetResult();
            base.Dispose();
        }

        protected SearchPage OpenSearch()
        {
            StartApp();
            return ShowTab<SearchPage>();
        }

        /// <summary>
        /// Types the medicine's name, waits for it to be suggested and taps it.
        /// </summary>
        protected PrescriptionSettingsPage OpenPrescriptionSettings(string medicine)
        {
            var search = OpenSearch();
            var viewModel = (SearchPageViewModel)search.BindingContext;
            Find<SearchBar>(search).Text = medicine;
            Phone.RunUntil(() => viewModel.Suggestions.Contains(medicine));
            TapRow(Find<ListView>(search), viewModel.Suggestions.First(name => name == medicine));
            return WaitFor<PrescriptionSettingsPage>();
        }

        /// <summary>
        /// Finds the best prices of the medicine as first listed, answering the location question.
        /// </summary>
        protected PricePage FindPrices(string medicine, bool useLocation)
        {
            var settings = OpenPrescriptionSettings(medicine);
            Phone.AlertAnswers.Enqueue(useLocation);
            Find<Button>(settings).SendClicked();
            return WaitFor<PricePage>();
        }

        protected static void SearchZipCode(PricePage page, string zipCode)
        {
            var searchBar = Find<SearchBar>(page);
            searchBar.Text = zipCode;
            searchBar.OnSearchButtonPressed();
        }
    }
}
