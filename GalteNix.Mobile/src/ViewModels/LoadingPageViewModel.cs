/*
 * Runs one of two lookups behind a loading screen and then moves on to the result page.
 * OnNavigatingTo records the LoadingType along with the medicine name or the drug details; the
 * appearing command then either fetches drug details by Title and opens PrescriptionSettingsPage,
 * or resolves a zip code and fetches prices before opening PricePage. Preferences remember whether
 * the user was already asked about location and whether GPS was chosen, and each location dead end
 * falls back to PricePage with zip code search shown. Both targets use a relative "../" route,
 * which in Prism removes the loading page from the stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using GalteNix.Mobile.Enums;
using GalteNix.Mobile.Exceptions;
using GalteNix.Mobile.Models.PharmacyPricing.Drugs;
using GalteNix.Mobile.Models.PharmacyPricing.Request;
using GalteNix.Mobile.Models.PharmacyPricing.Response;
using GalteNix.Mobile.Models.PharmacyPricing.Response.DrugDetails;
using GalteNix.Mobile.Services.DrugPricing;
using Xamarin.Essentials;
using Microsoft.AppCenter.Crashes;

namespace GalteNix.Mobile.ViewModels
{
    public partial class LoadingPageViewModel : ViewModelBase
    {
        private readonly IDrugPricingService _drugPricingService;
        private DrugDetail _drugDetail;
        private Location _userLocation;
        /// <summary>
        /// Keeps the enum default when no LoadingType arrives; OnAppering treats anything other
        /// than PrescriptionSettingsPage as a price load.
        /// </summary>
        private LoadingType _loadingType;
        private string _loadingDescription;

        public DelegateCommand OnApperingCommand { get; }

        public string LoadingDescription
        {
            get => _loadingDescription;
            set => SetProperty(ref _loadingDescription, value);
        }

        public LoadingPageViewModel(INavigationService navigationService, 
            IPageDialogService pageDialogService, IDrugPricingService drugPricingService) : base(navigationService, pageDialogService)
        {
            _drugPricingService = drugPricingService;
            OnApperingCommand = new DelegateCommand(OnAppering);
        }

        /// <summary>
        /// The type is stored before its own parameters are checked, so a missing medicine name or
        /// drug detail still sets the kind of load but leaves Title and the description unset.
        /// </summary>
        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            if (!parameters.ContainsKey("LoadingType"))
                return;

            if (!(parameters["LoadingType"] is LoadingType loadingType))
                return;

            _loadingType = loadingType;

            switch (loadingType)
            {
                case LoadingType.PrescriptionSettingsPage:
                    {
                        if (!parameters.ContainsKey("MedicineName"))
                            return;

                        if (!(parameters["MedicineName"] is string medicineName))
                            return;

                        LoadingDescription = $"Getting the {medicineName} details...";
                        // Title also serves as the medicine name that LoadPrescriptionSettings
                        // looks up and passes on.
                        Title = medicineName;

                        break;
                    }
                case LoadingType.PricePage:
                    {
                        if (!parameters.ContainsKey("DrugInformations"))
                            return;

                        if (!(parameters["DrugInformations"] is DrugDetail drugDetail))
                            return;

                        LoadingDescription = "Searching in drug stores near you...";
                        _drugDetail = drugDetail;
                        Title = drugDetail.Name.Trim();
                        break;
                    }
            }
        }

        /// <summary>
        /// Runs the load that the LoadingType chose while busy; a failure is shown in an alert.
        /// </summary>
        private async void OnAppering()
        {
            IsBusy = true;
            try
            {
                if (_loadingType == LoadingType.PrescriptionSettingsPage)
                    await LoadPrescriptionSettings();
                else
                    await LoadPricings();
            }
            catch (ServiceException ex)
            {
                // Not found and no connection get their own headers; any other ServiceException is
                // headed as unauthorized.
                var header = ex is NotFoundException ? "No results found" : ex is NoConnectionException ? "Connection error" : "Unauthorized error";
                await PageDialogService.DisplayAlertAsync(header, ex.Content, "OK");
            }
            catch (Exception ex)
            {
                // Unexpected exceptions are logged and also shown with a generic alert, and the
                // loading page stays open.
                Crashes.TrackError(ex);
                await PageDialogService.DisplayAlertAsync("Internal Server Error", "An unknown error ocurred.", "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task LoadPrescriptionSettings()
        {
            var drugDetailsResult = await _drugPricingService.GetDrugDetailsByNameAsync(Title);
            await NavigateToPrescriptionSettingsPage(drugDetailsResult);
        }

        /// <summary>
        /// A blank zip code means GetUserLocation has already navigated to zip code entry, so no
        /// prices are requested.
        /// </summary>
        private async Task LoadPricings()
        {
            var zipCode = await GetUserLocation();

            if (string.IsNullOrWhiteSpace(zipCode))
                return;

            // IsGeneric is true only when the lower-cased Type equals "generic", e.g. "Generic"
            // matches but " generic " does not.
            var drugDiscountPricing = new DrugDiscountPricing()
            {
                ClaimGpi = _drugDetail.Quantity.ClaimId,
                IsGeneric = _drugDetail.Type.ToLower() == "generic",
                Quantity = _drugDetail.PackageQuantity.Value,
                ZipCode = zipCode
            };
            
            // Reaching this point means GPS produced a location, so _userLocation is set when it
            // is passed to the service.
            var drugPricingResult = await _drugPricingService.GetDrugPricing(drugDiscountPricing, _userLocation);
            await NavigateToPricePageAsync(drugPricingResult.DrugPricing);
        }

        /// <summary>
        /// The prompt appears only once, because asked_user_location is stored right after the
        /// answer; later runs either use GPS again or go straight to zip entry. Declining never
        /// sets using_gps_location.
        /// </summary>
        private async Task<string> GetUserLocation()
        {
            if (Preferences.Get("asked_user_location", false))
            {
                if (Preferences.Get("using_gps_location", false))
                {
                    return await GetUserLocationByGPS();
                }
                else
                {
                    await NavigateToPricePageAsync(null, true);
                }
            }
            else
            {
                var useLocation = await PageDialogService.DisplayAlertAsync("Location Services", "In order to search for the best prices on this medicine you can turn on Location Services for this app or manually type your zip code.", "USE LOCATION", "TYPE ZIP CODE");

                Preferences.Set("asked_user_location", true);

                if (!useLocation)
                {
                    await NavigateToPricePageAsync(null, true);
                    return string.Empty;
                }

                return await GetUserLocationByGPS();
            }

            return string.Empty;
        }
        /// <summary>
        /// The fallback paths send a null list with the flag set, together with the current title,
        /// drug detail and location.
        /// </summary>
        private async Task NavigateToPricePageAsync(List<DrugPricing> drugPricings, bool showZipCodeSearch = false)
        {
            var navParams = new NavigationParameters
            {
                {"DrugPricings", drugPricings},
                {"ShowZipCodeSearch", showZipCodeSearch},
                {"DrugName", Title},
                {"DrugDetails", _drugDetail},
                {"UserLocation", _userLocation}
            };
            await NavigationService.NavigateAsync("../PricePage", navParams);
        }
        private async Task NavigateToPrescriptionSettingsPage(DrugDetailsResult drugDetailsResult)
        {
            var navParams = new NavigationParameters
            {
                {"DrugDetails", drugDetailsResult},
                {"MedicineName", Title}
            };
            await NavigationService.NavigateAsync("../PrescriptionSettingsPage", navParams);
        }
        private async Task<string> GetUserLocationByGPS()
        {
            // Saved before the lookup, so even a failed lookup makes later runs try GPS again
            // instead of asking.
            Preferences.Set("using_gps_location", true);
            // Uses the cached last known position, which can be null, rather than requesting a new
            // fix.
            _userLocation = await Geolocation.GetLastKnownLocationAsync();
            if (_userLocation == null)
            {
                await PageDialogService.DisplayAlertAsync("Alert","It was not possible to get the device's location, you'll need to type a Zip Code.", "Ok");
                await NavigateToPricePageAsync(null, true);
                return string.Empty;
            }

            var placemarks = await Geocoding.GetPlacemarksAsync(_userLocation);
            // Dashes are removed, e.g. "12345-6789" becomes "123456789"; with no placemark or
            // postal code the user is sent to zip entry.
            var zipCode = placemarks?.FirstOrDefault()?.PostalCode?.Replace("-", "");
            // Returning the blank value makes LoadPricings stop after this navigation.
            if (string.IsNullOrWhiteSpace(zipCode))
                await NavigateToPricePageAsync(null, true);
            return zipCode;
        }
    }
}
