/*
 * Gives each price a location and distance: it geocodes the pharmacy's address and measures the
 * great-circle miles to the user. It writes the location, display text and sort value onto the
 * same object.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalteNix.Mobile.Helpers.DistanceCalculation;
using Xamarin.Essentials;

namespace GalteNix.Mobile.Services.Location
{
    public class LocationService : ILocationService
    {
        public async Task CalculateDistanceAsync(List<Models.PharmacyPricing.Response.DrugPricing> drugPricings, Xamarin.Essentials.Location userLocation)
        {
            // Pharmacies are geocoded one at a time; an exception from geocoding ends the loop and
            // leaves the remaining entries with their distance fields unset.
            foreach (var drugPricing in drugPricings)
                await CalculatePharmacyDistanceAsync(drugPricing, userLocation);
        }

        /// <summary>
        /// Geocodes the pharmacy's address, e.g. "120 Main St, Miami, FL 33132". When it or the
        /// user can't be placed the distance is "N/A" and it orders last.
        /// </summary>
        public async Task CalculatePharmacyDistanceAsync(Models.PharmacyPricing.Response.DrugPricing drugPricing, Xamarin.Essentials.Location userLocation)
        {
            // Null or blank parts are dropped so no empty segments appear; state and zip share a
            // part, and when both are null that part is " " and is dropped too.
            var address = string.Join(", ", new[] { drugPricing.Street1, drugPricing.Street2, drugPricing.City, $"{drugPricing.State} {drugPricing.ZipCode}" }
                .Where(part => !string.IsNullOrWhiteSpace(part)));
            // FirstOrDefault gives null when the geocoder finds nothing, which leads to the "N/A"
            // branch.
            drugPricing.PharmacyLocation = (await Geocoding.GetLocationsAsync(address)).FirstOrDefault();

            if (drugPricing.PharmacyLocation == null || userLocation == null)
            {
                drugPricing.Distance = "N/A";
                drugPricing.DistanceOrdering = double.MaxValue;
                return;
            }

            var miles = GeoCodeCalc.CalcDistance(userLocation.Latitude, userLocation.Longitude,
                drugPricing.PharmacyLocation.Latitude, drugPricing.PharmacyLocation.Longitude, GeoCodeCalcMeasurement.Miles);
            // N1 uses one decimal and the current culture's separators, e.g. 2.34 gives "2.3 mi"
            // and 1234.5 gives "1,234.5 mi" in en-US.
            drugPricing.Distance = $"{miles:N1} mi";
            drugPricing.DistanceOrdering = miles;
        }
    }
}
