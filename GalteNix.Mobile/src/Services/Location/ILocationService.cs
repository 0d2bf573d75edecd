using System.Collections.Generic;
using System.Threading.Tasks;

namespace GalteNix.Mobile.Services.Location
{
    /// <summary>
    /// Places pharmacies and measures how far they are from the user.
    /// </summary>
    public interface ILocationService
    {
        Task CalculateDistanceAsync(List<Models.PharmacyPricing.Response.DrugPricing> drugPricings, Xamarin.Essentials.Location userLocation);

        Task CalculatePharmacyDistanceAsync(Models.PharmacyPricing.Response.DrugPricing drugPricing, Xamarin.Essentials.Location userLocation);
    }
}
