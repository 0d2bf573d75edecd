using System.Linq;
using Android.StandIn;
using GalteNix.Mobile.Services.DrugPricing;
using GalteNix.Mobile.ViewModels;
using GalteNix.Mobile.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace GalteNix.Mobile.Tests
{
    public class SearchTests : PricingTest
    {
        [Fact]
        public void TypedTextSuggestsNamesAPageAtATime()
        {
            var search = OpenSearch();
            var list = Find<ListView>(search);
            var viewModel = (SearchPageViewModel)search.BindingContext;

            Find<SearchBar>(search).Text = "in";
            Phone.RunUntil(() => viewModel.Suggestions.Count == 5);
            Assert.Equal("5 medicine(s) found", viewModel.MedicinesCount);

            // Showing the last row asks for the next page, so the count goes from 5 to 9. Showing
            // it again must add nothing, which there is no condition to wait for, so the test runs
            // a fixed 300 ms instead.
            list.SendCellAppearing(list.TemplatedItems.Last());
            Phone.RunUntil(() => viewModel.Suggestions.Count == 9);
            list.SendCellAppearing(list.TemplatedItems.Last());
            Phone.RunFor(System.TimeSpan.FromMilliseconds(300));

            Assert.Equal(9, viewModel.Suggestions.Count);
            Assert.Equal("9 medicine(s) found", viewModel.MedicinesCount);
            Assert.False(viewModel.IsDisclaimerVisible);
        }

        [Fact]
        public void SearchFailuresShowTheirAlerts()
        {
            var search = OpenSearch();
            var searchBar = Find<SearchBar>(search);
            var viewModel = (SearchPageViewModel)search.BindingContext;
            void SearchFor(string text, string header)
            {
                searchBar.Text = text;
                // Also waiting for IsBusy to clear keeps the next search from overlapping this
                // one.
                Phone.RunUntil(() => viewModel.AlertMessageHeader == header && viewModel.IsAlertMessageVisible && !viewModel.IsBusy);
            }

            SearchFor("xyz", "No medicines found");
            Assert.Equal("No medicine name contains 'xyz'.", viewModel.AlertMessageBody);

            // A wrong stored key makes the next search fail as unauthorized. The key is restored
            // before the server test.
            Preferences.Set(DrugPricingService.ApiKeyKey, "wrong-key");
            SearchFor("ta", "Unauthorized error");
            Assert.Equal("Invalid API key.", viewModel.AlertMessageBody);

            Preferences.Set(DrugPricingService.ApiKeyKey, ApiKey);
            searchBar.Text = "Zocor";
            Phone.RunUntil(() => viewModel.Suggestions.Contains("Zocor"));
            // Stopping the server after the suggestion has loaded means only the tap's lookup
            // fails, and that failure shows as a phone alert.
            StopServer();
            TapRow(Find<ListView>(search), viewModel.Suggestions.Single());
            WaitFor<LoadingPage>();
            Phone.RunUntil(() => Phone.Alerts.Any());
            Assert.Equal("Connection error", Phone.Alerts.Single().Title);

            ((NavigationPage)MainPage.CurrentPage).PopAsync();
            // The server is still stopped, so this search fails and the count shows "Error".
            SearchFor("lip", "Connection error");
            Assert.Equal("Error", viewModel.MedicinesCount);

            // Whitespace-only text hides the alert and shows the disclaimer again.
            searchBar.Text = " ";
            Phone.RunUntil(() => viewModel.IsDisclaimerVisible && !viewModel.IsAlertMessageVisible);
        }

        [Fact]
        public void TappingASuggestionOpensItsPrescriptionSettings()
        {
            var settings = OpenPrescriptionSettings("Amoxicillin");

            var searchTab = (NavigationPage)MainPage.CurrentPage;
            Assert.Equal(new[] { typeof(SearchPage), typeof(PrescriptionSettingsPage) }, searchTab.Navigation.NavigationStack.Select(page => page.GetType()));
            Assert.Equal("Amoxicillin", ((PrescriptionSettingsPageViewModel)settings.BindingContext).Title);
            Assert.Equal(new[] { "Amoxicillin (Generic)" }, Find<Picker>(settings).Items);
        }
    }
}
