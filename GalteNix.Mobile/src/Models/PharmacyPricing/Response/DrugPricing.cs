/*
 * Pharmacy prices as the pricing server returns them, plus three fields that LocationService fills
 * on the phone after download.
 */
using System.Collections.Generic;
using Xamarin.Essentials;

namespace GalteNix.Mobile.Models.PharmacyPricing.Response
{
    public class DrugPricingResult
    {
        public List<DrugPricing> DrugPricing { get; set; } = new List<DrugPricing>();
    }

    /// <summary>
    /// One pharmacy's price; the location and distance fields are filled on the phone.
    /// </summary>
    public class DrugPricing
    {
        public string Pharmacy { get; set; }
        public decimal Price { get; set; }
        public string PhoneNumber { get; set; }
        public string Street1 { get; set; }
        public string Street2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string ZipCode { get; set; }

        public Location PharmacyLocation { get; set; }
        /// <summary>
        /// The text shown to the user, such as "2.3 mi", or "N/A" when either place is unknown.
        /// </summary>
        public string Distance { get; set; }
        /// <summary>
        /// Miles as a number for sorting; double.MaxValue when unknown, so ascending order puts
        /// those pharmacies last.
        /// </summary>
        public double DistanceOrdering { get; set; }
    }
}
