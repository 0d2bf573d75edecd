/*
 * Drives a drug price page: it sets the price list's cell template, changes the location search
 * prompts on iOS, and slides two bottom menus in and out, one for choosing a location source and
 * one for the sort order. Each menu's shown or hidden state is kept in a bool flag that every
 * handler touching that menu sets after its animation ends, so repeated taps alternate between
 * showing and hiding. Choices are saved to Preferences or passed to the page's view model, which
 * does the navigation and sorting.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;

using GalteNix.Mobile.ViewModels;
using GalteNix.Mobile.ViewModels.Enums;

namespace GalteNix.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PricePage : ContentPage
    {
        /// <summary>
        /// Taken from the BindingContext once in the constructor and used by the handlers that
        /// navigate, sort or show the search bar.
        /// </summary>
        private PricePageViewModel _viewModel;
        private bool BottomMenuUserLocation_isVisible { get; set; }
        private bool BottomMenuSortBy_isVisible { get; set; }


        public PricePage()
        {
            InitializeComponent();
            drugPricingsList.ItemTemplate = new DataTemplate(CreatePharmacyPriceCell);

            if (Device.RuntimePlatform == Device.iOS)
            {
                zipCodeSearchBar.Placeholder = "Enter your Street, City and State";
                zipCodeSearchBar.Keyboard = Keyboard.Default;
                LabelUsingAddressZipCode.Text = "Using Address";
                TypeYourAddressZipCode.Text = "Type your address";
            }

            // Starts both menus 1000 units below their layout position so they stay off screen
            // until ShowMenu moves them; the flags start false to match.
            BottomMenuUserLocation.TranslationY = 1000;
            BottomMenuUserLocation_isVisible = false;

            BottomMenuSortBy.TranslationY = 1000;
            BottomMenuSortBy_isVisible = false;

            // Read after InitializeComponent so that a context set in the XAML is already in
            // place; the cast throws if the context is another type.
            _viewModel = (PricePageViewModel)BindingContext;
        }

        async System.Threading.Tasks.Task ShowMenu(StackLayout bottomMenu, Grid bottomMenuGrid)
        {
            // Raises the menu so that the grid's height shows at the bottom: with a page 800 high
            // and a grid 300 high, the menu lands at offset 500 after half a second.
            await bottomMenu.TranslateTo(0, Page.Height - bottomMenuGrid.Height, 500, Easing.SinIn);
        }

        async System.Threading.Tasks.Task HideMenu(StackLayout bottomMenu)
        {
            // Moves the menu to the page's full height, just below the bottom edge.
            await bottomMenu.TranslateTo(0, Page.Height, 500, Easing.SinIn);
        }

        async void MenuUserLocation_onTap(System.Object sender, System.EventArgs args)
        {
            // Show the menu for user location options
            if (!BottomMenuUserLocation_isVisible)
            {
                await ShowMenu(BottomMenuUserLocation, BottomMenuGridUserLocation);
                BottomMenuUserLocation_isVisible = true;
            }
            // Hide the menu for user location options
            else
            {
                await HideMenu(BottomMenuUserLocation);
                BottomMenuUserLocation_isVisible = false;
            }
        }

        async void MVUserLocationUseYourLocation_onTap(System.Object sender, System.EventArgs args)
        {
            // Stores the location choice under this key before the view model navigates, so the
            // choice persists after the page is left.
            Preferences.Set("using_gps_location", true);

            await _viewModel.NavigateToLoadingPage();
        }

        async void MVUserLocationTypeZipCode_onTap(System.Object sender, System.EventArgs args)
        {
            Preferences.Set("using_gps_location", false);
            _viewModel.IsZipCodeSearchVisible = true;

            await HideMenu(BottomMenuUserLocation);
            BottomMenuUserLocation_isVisible = false;
        }

        async void MVUserLocationCancel_onTap(System.Object sender, System.EventArgs args)
        {
            await HideMenu(BottomMenuUserLocation);
            BottomMenuUserLocation_isVisible = false;
        }

        async void MenuSortBy_onTap(System.Object sender, System.EventArgs args)
        {
            if (!BottomMenuSortBy_isVisible)
            {
                await ShowMenu(BottomMenuSortBy, BottomMenuGridSortBy);
                BottomMenuSortBy_isVisible = true;
            }
            else
            {
                await HideMenu(BottomMenuSortBy);
                BottomMenuSortBy_isVisible = false;
            }
        }

        async void MVSortByDistance_onTap(System.Object sender, System.EventArgs args)
        {
            // The menu hides first here, and the sort then runs on the calling thread.
            await HideSortMenu();

            await _viewModel.SortDrugPricing(Sort.Distance);
        }

        async void MVSortByDrugStoreName_onTap(System.Object sender, System.EventArgs args)
        {
            // Task.Run runs the sort on a worker thread; awaiting it waits for the returned task,
            // so the menu hides only after sorting ends.
            await System.Threading.Tasks.Task.Run(() => _viewModel.SortDrugPricing(Sort.DrugStoreName));

            await HideSortMenu();
        }

        async void MVSortByPrice_onTap(System.Object sender, System.EventArgs args)
        {
            await System.Threading.Tasks.Task.Run(() => _viewModel.SortDrugPricing(Sort.Price));

            await HideSortMenu();
        }

        async void MVSortByCancel_onTap(System.Object sender, System.EventArgs args)
        {
            await HideSortMenu();
        }

        /// <summary>
        /// Shared by all the sort handlers so the flag stays in step with the menu's position.
        /// </summary>
        async System.Threading.Tasks.Task HideSortMenu()
        {
            await HideMenu(BottomMenuSortBy);
            BottomMenuSortBy_isVisible = false;
        }
    }
}
