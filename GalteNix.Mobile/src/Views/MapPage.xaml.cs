/*
 * Shows a map with one pin at the view model's pharmacy location, and offers a slide-up bottom
 * menu for opening that location in an external maps app. Each time the page appears, the pins are
 * rebuilt and the camera moves to the view model's bounds. ShowMenu and HideMenu set the menu's
 * visibility flag only after their 500 ms animation ends.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;
using GalteNix.Mobile.Services.GoogleMaps;
using Pin = Xamarin.Forms.GoogleMaps.Pin;
using Position = Xamarin.Forms.GoogleMaps.Position;
using GalteNix.Mobile.ViewModels;

namespace GalteNix.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MapPage : ContentPage
	{
		private readonly IGoogleMapsService _googleMapsService;
		private Boolean BottomMenu_isVisible { get; set; }
		/// <summary>
		/// The constructor reads this right after InitializeComponent, so BindingContext must
		/// already be a MapPageViewModel by then.
		/// </summary>
		public MapPageViewModel ViewModel => (MapPageViewModel)BindingContext;

		public MapPage(IGoogleMapsService googleMapsService)
		{
			InitializeComponent();
			_googleMapsService = googleMapsService;
			
			// Starts the menu far below the visible area, so the first tap slides it up.
			BottomMenu.TranslationY = 1000;
			BottomMenu_isVisible = false;

			if (!ViewModel.IsGoogleMapsButtonVisible())
			{
				// A zero-height row hides the Google Maps option from the menu.
				MenuGoogleMapsRow.Height = 0;
			}
		}

		protected override void OnAppearing()
		{
			SetupMap();
			base.OnAppearing();
		}

		private void SetupMap()
		{
			// Clearing first keeps repeated appearances from stacking duplicate pins.
			map.Pins.Clear();

			var pin = new Pin
			{
				Type = PinType.Place,
				Position = new Position(ViewModel.PharmacyLocation.Latitude, ViewModel.PharmacyLocation.Longitude),
				Label = ViewModel.PharmacyName
			};

			map.Pins.Add(pin);

			map.MoveToRegion(ViewModel.FitBounds(), true);
		}

		private async Task ShowMenu()
		{
			// Lines the menu's bottom up with the page's bottom: a page height of 800 and a grid
			// height of 300 give Y = 500.
			await BottomMenu.TranslateTo(0, Page.Height - BottomMenuGrid.Height, 500, Easing.SinIn);
			BottomMenu_isVisible = true;
		}

		private async Task HideMenu()
		{
			await BottomMenu.TranslateTo(0, Page.Height, 500, Easing.SinIn);
			BottomMenu_isVisible = false;
		}
		
		private async void Menu_onTap(object sender, EventArgs args)
		{
			// The flag changes only after the animation, so a tap during the slide sees the old
			// state and repeats the same move.
			if (!BottomMenu_isVisible)
			{
				await ShowMenu();
			}
			else
			{
				await HideMenu();
			}
		}

		private async void MenuCancel_onTap(object sender, EventArgs args)
		{
			await HideMenu();
		}

		private async void MenuViewOnGoogleMaps_onTap(object sender, EventArgs args)
		{
			await _googleMapsService.OpenAppAsync(ViewModel.PharmacyLocation);
		}

		private async void MenuViewOnMaps_onTap(object sender, EventArgs args)
		{
			// Opens the platform's default maps app, labelled with the pharmacy name.
			await Xamarin.Essentials.Map.OpenAsync(ViewModel.PharmacyLocation.Latitude, ViewModel.PharmacyLocation.Longitude, new MapLaunchOptions
			{
				Name = ViewModel.PharmacyName
			});
		}
	}
}
