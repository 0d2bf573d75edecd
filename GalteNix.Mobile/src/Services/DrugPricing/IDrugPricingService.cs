using System.Threading.Tasks;
using GalteNix.Mobile.Models.PharmacyPricing.Request;
using GalteNix.Mobile.Models.PharmacyPricing.Response;
using GalteNix.Mobile.Models.PharmacyPricing.Response.DrugDetails;

namespace GalteNix.Mobile.Services.DrugPricing
{
    /// <summary>
    /// The drug pricing server. Failures raise NotFoundException, ServiceAuthenticationException
    /// or NoConnectionException, each with the message to show.
    /// </summary>
    public interface IDrugPricingService
    {
        Task<DrugSuggestionsResult> GetDrugSuggestionsByNameAsync(string name, int page);

        Task<DrugDetailsResult> GetDrugDetailsByNameAsync(string name);

        /// <summary>
        /// Prices near the request's zip code, each with its distance from the user.
        /// </summary>
        Task<DrugPricingResult> GetDrugPricing(DrugDiscountPricing drugDiscountPricing, Xamarin.Essentials.Location userLocation);
    }
}
