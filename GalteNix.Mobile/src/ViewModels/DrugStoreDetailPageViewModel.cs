/*
 * Shows one pharmacy's price for a drug and lets the user call the pharmacy or open a map route to
 * it. OnNavigatingTo copies the pricing, the drug details and the user's location from navigation
 * parameters into display state; each parameter is optional, and a missing one leaves its value
 * unset. The directions command checks location permission, asks the location service to work out
 * the pharmacy location when it is missing, blocks missing locations or an "N/A" distance with an
 * alert, and then navigates to MapPage with both locations and the pharmacy name.
 */
using System.Threading.Tasks;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using GalteNix.Mobile.Models.PharmacyPricing.Drugs;
using GalteNix.Mobile.Models.PharmacyPricing.Response;
using GalteNix.Mobile.Services.Location;
using Xamarin.Essentials;
using Location = Xamarin.Essentials.Location;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;

namespace GalteNix.Mobile.ViewModels
{
    public class DrugStoreDetailPageViewModel : ViewModelBase
    {
        private readonly ILocationService _locationService;
        /// <summary>
        /// Set only from the "UserLocation" parameter and may stay null; it is passed to the
        /// location service and to MapPage.
        /// </summary>
        private Location _userLocation;
        private DrugPricing _drugPricing;
        private string _dosageForm;
        private string _dosage;
        private string _packageQuantity;
        private string _drugNameWithType;

        public DrugStoreDetailPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, ILocationService locationService) : base(navigationService, pageDialogService)
        {
            _locationService = locationService;
            CallCommand = new DelegateCommand(ExecuteCallCommand);
            GetDirectionsCommand = new DelegateCommand(ExecuteGetDirectionsCommandAsync);
        }

        public DrugPricing DrugPricing
        {
            get => _drugPricing;
            set => SetProperty(ref _drugPricing, value);
        }
        public string DosageForm
        {
            get => _dosageForm;
            set => SetProperty(ref _dosageForm, value);
        }
        public string Dosage
        {
            get => _dosage;
            set => SetProperty(ref _dosage, value);
        }
        public string PackageQuantity
        {
            get => _packageQuantity;
            set => SetProperty(ref _packageQuantity, value);
        }
        public string DrugNameWithType
        {
            get => _drugNameWithType;
            set => SetProperty(ref _drugNameWithType, value);
        }

        public DelegateCommand CallCommand { get; }
        public DelegateCommand GetDirectionsCommand { get; }

        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("DrugPricing"))
            {
                if (parameters["DrugPricing"] is DrugPricing drugPricing)
                {
                    DrugPricing = drugPricing;
                }
            }

            if (parameters.ContainsKey("DrugDetails"))
            {
                if (parameters["DrugDetails"] is DrugDetail drugDetail)
                {
                    // Text is lower-cased and trimmed for display, e.g. name " Abc " with type
                    // "Brand" gives "abc (brand)", while Title keeps the original case; the "N"
                    // format shows a quantity of 30 as "30.00" under an English culture.
                    DosageForm = drugDetail.DosageForm.Value.ToLower();
                    Dosage = drugDetail.Quantity.Value.Trim();
                    PackageQuantity = drugDetail.PackageQuantity.Value.ToString("N");
                    DrugNameWithType = $"{drugDetail.Name.ToLower().Trim()} ({drugDetail.Type.ToLower().Trim()})";
                    Title = drugDetail.Name.Trim();
                }
            }

            if (parameters.ContainsKey("UserLocation"))
            {
                if (parameters["UserLocation"] is Location userLocation)
                    _userLocation = userLocation;
            }
        }
        /// <summary>
        /// Stops quietly when permission is not granted; the pharmacy lookup runs before
        /// VerifyLocations, so a pharmacy whose location is found now can still pass.
        /// </summary>
        private async void ExecuteGetDirectionsCommandAsync()
        {
            if (!await CheckLocationPermission())
                return;

            await CheckPharmacyLocation();

            if(!await VerifyLocations())
                return;

            // These lower-case keys are the ones MapPageViewModel reads.
            var navParams = new NavigationParameters()
            {
                {"userLocation", _userLocation},
                {"pharmacyName", DrugPricing.Pharmacy},
                {"pharmacyLocation", DrugPricing.PharmacyLocation}
            };
            await NavigationService.NavigateAsync("MapPage", navParams);
        }
        private void ExecuteCallCommand()
        {
            PhoneDialer.Open(DrugPricing.PhoneNumber);
        }
        /// <summary>
        /// Requests permission only when it is not already granted, and uses the requested status
        /// when the result has a Location entry. Returns true only on Granted; any other status
        /// except Unknown shows a denial alert, Unknown returns false silently, and any exception
        /// shows a generic error and returns false.
        /// </summary>
        private async Task<bool> CheckLocationPermission()
        {
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
                if (status != PermissionStatus.Granted)
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
                    if (results.ContainsKey(Permission.Location))
                        status = results[Permission.Location];
                }

                if (status == PermissionStatus.Granted)
                {
                    return true;
                }

                if (status != PermissionStatus.Unknown)
                {
                    await PageDialogService.DisplayAlertAsync("Location Denied", "Can not continue, try again.", "OK");
                }
            }
            catch (System.Exception)
            {
                await PageDialogService.DisplayAlertAsync("Error", "An unknown error ocurred.", "OK");
            }

            return false;
        }
        /// <summary>
        /// Calls the distance service only when PharmacyLocation is null, passing the pricing and
        /// the user location, which may itself be null.
        /// </summary>
        private async Task CheckPharmacyLocation()
        {
            if(DrugPricing.PharmacyLocation == null)
                await _locationService.CalculatePharmacyDistanceAsync(DrugPricing, _userLocation);
        }
        /// <summary>
        /// A null location on either side, or a distance of "N/A", each block the map with its own
        /// alert.
        /// </summary>
        private async Task<bool> VerifyLocations()
        {
            if (DrugPricing.PharmacyLocation == null || _userLocation == null)
            {
                await PageDialogService.DisplayAlertAsync("Location not found", "Could not open the map because it was not possible to get the Location of the Device or Pharmacy", "OK");
                return false;
            }
            else
            {
                if (DrugPricing.Distance == "N/A")
                {
                    await PageDialogService.DisplayAlertAsync("Alert", "Could not open the map because it was not possible to get the Location of this pharmacy", "OK");
                    return false;
                }
            }

            return true;
        }
    }
}
