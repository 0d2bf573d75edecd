/*
 * Each public call goes through SendAsync, which reads the address and key preferences on every
 * request, so changed preferences apply to the next call. SendAsync turns an unreachable server
 * into NoConnectionException, 404 into NotFoundException and 401/403 into
 * ServiceAuthenticationException, each carrying the text to show. It deserializes successful
 * bodies with Newtonsoft. GetDrugPricing then fills each price's distance before returning.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using GalteNix.Mobile.Exceptions;
using GalteNix.Mobile.Models.PharmacyPricing.Request;
using GalteNix.Mobile.Models.PharmacyPricing.Response;
using GalteNix.Mobile.Models.PharmacyPricing.Response.DrugDetails;
using GalteNix.Mobile.Services.Location;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace GalteNix.Mobile.Services.DrugPricing
{
    /// <summary>
    /// HTTP client of the drug pricing server. Its address and API key are the preferences
    /// "pricing_base_address" and "pricing_api_key", by default a server on this machine.
    /// </summary>
    public class DrugPricingService : IDrugPricingService
    {
        public const string BaseAddressKey = "pricing_base_address";
        public const string ApiKeyKey = "pricing_api_key";

        /// <summary>
        /// One client shared by all instances; its own base address stays unset because each
        /// request carries an absolute URI.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();
        private readonly ILocationService _locationService;

        public DrugPricingService(ILocationService locationService)
        {
            _locationService = locationService;
        }

        /// <summary>
        /// The name is escaped so spaces and ampersands stay in the query value, e.g. "folic acid"
        /// becomes "folic%20acid".
        /// </summary>
        public Task<DrugSuggestionsResult> GetDrugSuggestionsByNameAsync(string name, int page) =>
            SendAsync<DrugSuggestionsResult>(HttpMethod.Get, $"api/drugs/suggestions?name={Uri.EscapeDataString(name)}&page={page}");

        public Task<DrugDetailsResult> GetDrugDetailsByNameAsync(string name) =>
            SendAsync<DrugDetailsResult>(HttpMethod.Get, $"api/drugs/details?name={Uri.EscapeDataString(name)}");

        public async Task<DrugPricingResult> GetDrugPricing(DrugDiscountPricing drugDiscountPricing, Xamarin.Essentials.Location userLocation)
        {
            var drugPricingResult = await SendAsync<DrugPricingResult>(HttpMethod.Post, "api/pricing", drugDiscountPricing);
            // Distances are written in place on the returned list and awaited, so the caller
            // receives them filled.
            await _locationService.CalculateDistanceAsync(drugPricingResult.DrugPricing, userLocation);
            return drugPricingResult;
        }

        private async Task<T> SendAsync<T>(HttpMethod method, string path, object body = null)
        {
            var baseAddress = new Uri(Preferences.Get(BaseAddressKey, "http://127.0.0.1:5080/"));
            var request = new HttpRequestMessage(method, new Uri(baseAddress, path));
            request.Headers.Add("X-Api-Key", Preferences.Get(ApiKeyKey, "local-dev-key"));
            if (body != null)
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");

            HttpResponseMessage response;
            try
            {
                // Only HttpRequestException is translated; a timeout surfaces as
                // TaskCanceledException unchanged.
                response = await _httpClient.SendAsync(request);
            }
            catch (HttpRequestException ex)
            {
                throw new NoConnectionException($"Could not reach the pricing service: {ex.Message}");
            }

            // The body is read before the status check so that the error exceptions carry the
            // server's own text.
            var content = await response.Content.ReadAsStringAsync();
            switch (response.StatusCode)
            {
                case HttpStatusCode.NotFound:
                    throw new NotFoundException(content);
                case HttpStatusCode.Unauthorized:
                case HttpStatusCode.Forbidden:
                    throw new ServiceAuthenticationException(content);
            }

            // Any other failing status, such as 500, throws HttpRequestException here rather than
            // a ServiceException.
            response.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<T>(content);
        }
    }
}
