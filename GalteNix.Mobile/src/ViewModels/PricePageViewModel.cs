/*
 * Backs a list of pharmacy prices for one drug. The list, drug details, drug name and user
 * location arrive as navigation parameters, and a zip code search can replace the list. A search
 * geocodes the zip code, builds a DrugDiscountPricing from the stored drug details, asks the
 * pricing service, and fills the same bound collection; exceptions become header, icon and alert
 * texts instead of escaping. Sorting swaps in a reordered copy of the collection and, for
 * distance, can first have the location service compute distances. Tapping a row formats its phone
 * number and passes the row, drug details and location on to the store detail page.
 */
using MvvmHelpers;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using GalteNix.Mobile.Enums;
using GalteNix.Mobile.Exceptions;
using GalteNix.Mobile.Models.PharmacyPricing.Drugs;
using GalteNix.Mobile.Models.PharmacyPricing.Request;
using GalteNix.Mobile.Models.PharmacyPricing.Response;
using GalteNix.Mobile.Services.DrugPricing;
using GalteNix.Mobile.Services.Location;
using GalteNix.Mobile.ViewModels.Enums;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Microsoft.AppCenter.Crashes;

namespace GalteNix.Mobile.ViewModels
{
    public class PricePageViewModel : ViewModelBase
    {
        private readonly ILocationService _locationService;
        private readonly IDrugPricingService _drugPricingService;
        /// <summary>
        /// Set only from the DrugDetails navigation parameter; the search and both outgoing
        /// navigations read it.
        /// </summary>
        private DrugDetail _drugDetails;
        /// <summary>
        /// Comes from navigation and is replaced by the geocoded position on every search that
        /// finds one; distance sorting and the detail page use whichever value is current.
        /// </summary>
        private Location _userLocation;

        private ObservableRangeCollection<DrugPricing> _drugPricings;
        private bool _isZipCodeSearchVisible;
        private bool _isHeaderVisible;
        private bool _isAlertMessageVisible;
        private bool _isSortingHeaderVisible;
        private string _zipCode;
        private string _alertMessageHeader;
        private string _alertMessageBody;
        private string _drugsCount;
        private string _iconLabel;
        private string _sortingLabel;

        public PricePageViewModel(INavigationService navigationService,
                                  IPageDialogService pageDialogService,
                                  IDrugPricingService drugPricingService,
                                  ILocationService locationService)
                : base(navigationService, pageDialogService)
        {
            _drugPricingService = drugPricingService;

            SearchCommand = new DelegateCommand(ExecuteSearchCommandAsync);
            ItemTappedCommand = new DelegateCommand<DrugPricing>(ExecuteItemSelectedCommand);

            // Created empty here so Clear and AddRange in the search work even before navigation
            // supplies a list.
            DrugPricings = new ObservableRangeCollection<DrugPricing>();
            SortingLabel = "Price";

            _locationService = locationService;
        }

        public ObservableRangeCollection<DrugPricing> DrugPricings
        {
            get { return _drugPricings; }
            set { SetProperty(ref _drugPricings, value); }
        }

        public bool IsZipCodeSearchVisible
        {
            get { return _isZipCodeSearchVisible; }
            set { SetProperty(ref _isZipCodeSearchVisible, value); }
        }

        public bool IsHeaderVisible
        {
            get { return _isHeaderVisible; }
            set { SetProperty(ref _isHeaderVisible, value); }
        }

        public bool IsAlertMessageVisible
        {
            get { return _isAlertMessageVisible; }
            set { SetProperty(ref _isAlertMessageVisible, value); }
        }

        public bool IsSortingHeaderVisible
        {
            get { return _isSortingHeaderVisible; }
            set { SetProperty(ref _isSortingHeaderVisible, value); }
        }

        public string ZipCode
        {
            get { return _zipCode; }
            set { SetProperty(ref _zipCode, value); }
        }

        public string AlertMessageHeader
        {
            get { return _alertMessageHeader; }
            set { SetProperty(ref _alertMessageHeader, value); }
        }
        public string AlertMessageBody
        {
            get { return _alertMessageBody; }
            set { SetProperty(ref _alertMessageBody, value); }
        }
        public string DrugsCount
        {
            get { return _drugsCount; }
            set { SetProperty(ref _drugsCount, value); }
        }

        public string IconLabel
        {
            get { return _iconLabel; }
            set { SetProperty(ref _iconLabel, value); }
        }

        public string SortingLabel
        {
            get { return _sortingLabel; }
            set { SetProperty(ref _sortingLabel, value); }
        }

        public DelegateCommand SearchCommand { get; }
        public DelegateCommand<DrugPricing> ItemTappedCommand { get; }

        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey(nameof(DrugPricings)))
            {
                // Only a List<DrugPricing> is taken; any other value under this key is ignored and
                // the current collection stays.
                if (parameters[nameof(DrugPricings)] is System.Collections.Generic.List<DrugPricing> drugPricings)
                {
                    // Assigning a new collection raises one property change, so the bound list
                    // redraws from the property rather than from per-item notifications.
                    DrugPricings = new ObservableRangeCollection<DrugPricing>(drugPricings);
                    DrugsCount = $"{DrugPricings.Count} drug store(s) nearby";
                    IconLabel = "fas-prescription";
                    IsAlertMessageVisible = false;
                    IsHeaderVisible = true;
                }
            }

            // Each remaining parameter is optional: a missing key or a value of another type
            // leaves the current field as it was.
            if (parameters.ContainsKey("ShowZipCodeSearch"))
            {
                if (parameters["ShowZipCodeSearch"] is bool isZipCodeSearchVisible)
                    IsZipCodeSearchVisible = isZipCodeSearchVisible;
            }

            if (parameters.ContainsKey("DrugDetails"))
            {
                if (parameters["DrugDetails"] is DrugDetail drugDetails)
                {
                    _drugDetails = drugDetails;
                }
            }

            if (parameters.ContainsKey("DrugName"))
            {
                if (parameters["DrugName"] is string drugName)
                {
                    Title = drugName.Trim();
                }
            }

            if (parameters.ContainsKey("UserLocation"))
            {
                if (parameters["UserLocation"] is Location userLocation)
                {
                    _userLocation = userLocation;
                }
            }

            // Runs last so the sort header matches whatever list the parameters left, for example
            // hidden when no prices arrived.
            SetSortingHeaderVisibility();
        }

        /// <summary>
        /// Bound to the zip code search. Being async void, it handles every exception itself and
        /// turns it into alert texts, and the finally block always clears IsBusy and recomputes the
        /// sort header.
        /// </summary>
        private async void ExecuteSearchCommandAsync()
        {
            try
            {
                IsBusy = true;
                // Clearing first means every failure path below starts from an empty list.
                ClearListAndMessageAlerts();

                if (string.IsNullOrWhiteSpace(ZipCode))
                {
                    // A blank zip code ends here with the list emptied; the finally block still
                    // runs and hides the sort header.
                    return;
                }

                var geoCoder = new Geocoder();
                var addresses = await geoCoder.GetPositionsForAddressAsync(ZipCode);
                var firstAddress = addresses.FirstOrDefault();

                // A result whose latitude or longitude is 0 is treated as not found; only the
                // error wording differs by platform.
                if (firstAddress.Latitude == 0 || firstAddress.Longitude == 0)
                {
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        throw new NotFoundException("The given Zip Code couldn't be found");
                    }

                    throw new NotFoundException("The given Address couldn't be found");
                }

                _userLocation = new Location(firstAddress.Latitude, firstAddress.Longitude);

                // Built from the drug details received on navigation; if none arrived, the null
                // access here falls to the general catch. IsGeneric lowercases Type before
                // comparing, so "Generic" and "GENERIC" both count.
                var drugDiscountPricing = new DrugDiscountPricing
                {
                    ClaimGpi = _drugDetails.Quantity.ClaimId,
                    IsGeneric = _drugDetails.Type.ToLower().Equals("generic"),
                    Quantity = _drugDetails.PackageQuantity.Value
                };

                // On iOS the zip sent is the postal code of the first placemark for the geocoded
                // position, with dashes removed so "12345-6789" becomes "123456789"; it stays null
                // if no placemark or postal code comes back. Elsewhere the typed text is sent as
                // entered.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    var placemarks = await Geocoding.GetPlacemarksAsync(_userLocation);
                    drugDiscountPricing.ZipCode = placemarks?.FirstOrDefault()?.PostalCode?.Replace("-", "");
                }
                else
                {
                    drugDiscountPricing.ZipCode = ZipCode;
                }

                var drugPricingResult = await _drugPricingService.GetDrugPricing(drugDiscountPricing, _userLocation);
                // Appends to the already-cleared collection with a single Add notification instead
                // of replacing the collection.
                DrugPricings.AddRange(drugPricingResult.DrugPricing, NotifyCollectionChangedAction.Add);
                IsAlertMessageVisible = false;
                IsHeaderVisible = true;
                DrugsCount = $"{DrugPricings.Count} drug stores nearby";
                IconLabel = "fas-prescription";
            }
            catch (NotFoundException ex)
            {
                AlertMessageHeader = "No medicines found";
                // The count is read before Clear; since the list was emptied at the start and
                // nothing was added, it reads "0 medicine(s) found".
                DrugsCount = $"{DrugPricings.Count} medicine(s) found";
                IconLabel = "fas-pills";
                AlertMessageBody = ex.Content;
                DrugPricings.Clear();
                ShowAlertMessages(true);
            }
            catch (NoConnectionException ex)
            {
                AlertMessageHeader = "Connection error";
                DrugsCount = "Error";
                IconLabel = "fas-exclamation-triangle";
                AlertMessageBody = ex.Content;
                ShowAlertMessages(true);
            }
            catch (ServiceAuthenticationException ex)
            {
                AlertMessageHeader = "Unauthorized error";
                DrugsCount = "Error";
                IconLabel = "fas-exclamation-triangle";
                AlertMessageBody = ex.Content;
                ShowAlertMessages(true);
            }
            catch (Exception ex)
            {
                // Unexpected errors are reported to App Center and shown with an empty body and a
                // cleared list.
                Crashes.TrackError(ex);
                AlertMessageHeader = "Internal Server Error";
                AlertMessageBody = string.Empty;
                DrugsCount = "Error";
                IconLabel = "fas-exclamation-triangle";
                DrugPricings.Clear();
                ShowAlertMessages(true);
            }
            finally
            {
                IsBusy = false;
                // Failure paths have hidden the sort header through ShowAlertMessages; this
                // recomputes it from the list, so it shows only when prices were added.
                SetSortingHeaderVisibility();
            }
        }

        public void SetSortingHeaderVisibility()
        {
            // When the collection is null the lifted comparison yields false, so the header is
            // hidden instead of throwing.
            IsSortingHeaderVisible = DrugPricings?.Count > 0;
        }

        /// <summary>
        /// Rejects a null tap with a dialog. The phone number is rewritten on the item itself, so
        /// the list row and the detail page both see the formatted value.
        /// </summary>
        private async void ExecuteItemSelectedCommand(DrugPricing selectedDrugPricing)
        {
            if (selectedDrugPricing == null)
            {
                await PageDialogService.DisplayAlertAsync("Alert",
                                                          "Could not select the item",
                                                          "OK");
                return;
            }

            selectedDrugPricing.PhoneNumber = FormatDrugStorePhone(selectedDrugPricing.PhoneNumber);

            var navigationParams = new NavigationParameters
            {
                { nameof(DrugPricing), selectedDrugPricing },
                { "DrugDetails", _drugDetails },
                { "UserLocation", _userLocation }
            };

            await NavigationService.NavigateAsync("DrugStoreDetailPage", navigationParams);
        }

        /// <summary>
        /// Hands the drug details to the loading page under the key DrugInformations, not
        /// DrugDetails, together with LoadingType.PricePage.
        /// </summary>
        public async Task NavigateToLoadingPage()
        {
            var navigationParams = new NavigationParameters
            {
                { "DrugInformations", _drugDetails },
                { "LoadingType", LoadingType.PricePage }
            };

            await NavigationService.NavigateAsync("LoadingPage", navigationParams);
        }

        /// <summary>
        /// Numbers that already contain a dash are returned unchanged, so formatting the same item
        /// twice does nothing. Other text keeps its digits only, and with none is formatted as 0.
        /// The digits are laid out 3-3-4 after a leading space: "(555) 123 4567" gives " 555-123-4567".
        /// </summary>
        private string FormatDrugStorePhone(string drugStorePhone)
        {
            if (drugStorePhone != null && drugStorePhone.Contains("-"))
                return drugStorePhone;

            var digits = new string((drugStorePhone ?? string.Empty).Where(char.IsDigit).ToArray());
            var phoneNumber = string.IsNullOrWhiteSpace(digits) ? "0" : digits;

            // The digits are parsed as a number so the custom format can place them; digits beyond
            // ten go into the first group, e.g. 15551234567 becomes " 1555-123-4567".
            return string.Format("{0: ###-###-####}", double.Parse(phoneNumber));
        }

        /// <summary>
        /// Each case builds a new collection from an ordered copy and assigns it, so the view sees
        /// one property change; OrderBy keeps the existing order among equal keys. The label shows
        /// the key now in use.
        /// </summary>
        public async Task SortDrugPricing(Sort sortType)
        {
            switch (sortType)
            {
                case Sort.Distance:
                    // Distances are computed only while some row has a DistanceOrdering of 0 or
                    // less, so later distance sorts reuse stored values. The service gets a new
                    // list holding the same item objects, so the OrderBy below reads any ordering
                    // values it stores on them.
                    if (DrugPricings.Any(d => d.DistanceOrdering <= 0))
                    {
                        IsBusy = true;
                        await _locationService.CalculateDistanceAsync(DrugPricings.ToList(), _userLocation);
                        IsBusy = false;
                    }
                    DrugPricings = new ObservableRangeCollection<DrugPricing>(DrugPricings.OrderBy(d => d.DistanceOrdering));
                    SortingLabel = "Distance";

                    break;
                case Sort.DrugStoreName:
                    DrugPricings = new ObservableRangeCollection<DrugPricing>(DrugPricings.OrderBy(d => d.Pharmacy));
                    SortingLabel = "Drug Store Name";

                    break;
                case Sort.Price:
                    // Price goes through Convert.ToDecimal so rows compare as numbers, e.g. 9.99
                    // before 10.50.
                    DrugPricings = new ObservableRangeCollection<DrugPricing>(DrugPricings.OrderBy(d => Convert.ToDecimal(d.Price)));
                    SortingLabel = "Price";

                    break;
            }
        }

        /// <summary>
        /// The header follows the alert flag, and the sort header is hidden whatever the flag is.
        /// </summary>
        private void ShowAlertMessages(bool show)
        {
            IsAlertMessageVisible = show;
            IsHeaderVisible = IsAlertMessageVisible;
            IsSortingHeaderVisible = false;
        }

        /// <summary>
        /// Resets only the list, alert and header state and puts the sort label back to the
        /// constructor's default; the typed zip code and stored location are kept.
        /// </summary>
        private void ClearListAndMessageAlerts()
        {
            DrugPricings.Clear();
            IsAlertMessageVisible = false;
            IsHeaderVisible = false;
            SortingLabel = "Price";
        }
    }
}
