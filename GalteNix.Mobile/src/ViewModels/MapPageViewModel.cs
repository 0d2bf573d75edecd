/*
 * Holds the pharmacy name and the two locations that DrugStoreDetailPageViewModel passes in, and
 * computes a map region that shows both. OnNavigatingTo copies each parameter only when it has the
 * expected type, upper-casing the name. FitBounds must run only after both locations are set; it
 * centres the span between them and sizes it from their distance.
 */
using System.Collections.Generic;
using System.Linq;
using Prism.Navigation;
using Prism.Services;
using GalteNix.Mobile.Helpers.DistanceCalculation;
using Xamarin.Essentials;
using Location = Xamarin.Essentials.Location;
using Map = Xamarin.Forms.GoogleMaps.Map;
using MapSpan = Xamarin.Forms.GoogleMaps.MapSpan;

namespace GalteNix.Mobile.ViewModels
{
    public class MapPageViewModel : ViewModelBase
    {
        private string _pharmacyName;

        public string PharmacyName
        {
            get => _pharmacyName;
            set => SetProperty(ref _pharmacyName, value);
        }
        public Location PharmacyLocation { get; set; }
        public Location UserLocation { get; set; }

        public MapPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService) : base(navigationService, pageDialogService)
        {
            
        }

        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("pharmacyName"))
            {
                if (parameters["pharmacyName"] is string pharmacyName)
                {
                    PharmacyName = pharmacyName.ToUpper();
                }
            }

            if (parameters.ContainsKey("pharmacyLocation"))
            {
                if (parameters["pharmacyLocation"] is Location pharmacyLocation)
                {
                    PharmacyLocation = pharmacyLocation;
                }
            }

            if (parameters.ContainsKey("userLocation"))
            {
                if (parameters["userLocation"] is Location userLocation)
                {
                    UserLocation = userLocation;
                }
            }
        }

        public bool IsGoogleMapsButtonVisible()
        {
            // True only on iOS when the Google Maps URL scheme can be opened; the launcher check
            // is waited on synchronously through Result.
            return Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS && Launcher.CanOpenAsync("comgooglemaps://").Result;
        }
        public MapSpan FitBounds()
        {
            var lstLatitudes = new List<double>();
            var lstLongitudes = new List<double>();

            lstLatitudes.Add(UserLocation.Latitude);
            lstLongitudes.Add(UserLocation.Longitude);

            lstLatitudes.Add(PharmacyLocation.Latitude);
            lstLongitudes.Add(PharmacyLocation.Longitude);

            var minLatitude = lstLatitudes.Min();
            var maxLatitude = lstLatitudes.Max();
            var minLongitude = lstLongitudes.Min();
            var maxLongitude = lstLongitudes.Max();

            // Centre example: latitudes 40 and 42 give 41, and longitudes -74 and -72 give -73.
            double lat = (minLatitude + maxLatitude) / 2;
            double lon = (minLongitude + maxLongitude) / 2;

            // The radius is the whole corner-to-corner distance in miles, roughly twice the
            // distance from the centre to either point, which leaves a margin around both markers.
            double distance = GeoCodeCalc.CalcDistance(minLatitude, minLongitude, maxLatitude, maxLongitude, GeoCodeCalcMeasurement.Miles);

            var mapCenter = new Xamarin.Forms.GoogleMaps.Position(lat, lon);
            return MapSpan.FromCenterAndRadius(mapCenter, Xamarin.Forms.GoogleMaps.Distance.FromMiles(distance));
        }
    }
}
