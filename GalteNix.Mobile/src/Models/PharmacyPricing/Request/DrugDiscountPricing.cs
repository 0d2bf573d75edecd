namespace GalteNix.Mobile.Models.PharmacyPricing.Request
{
    /// <summary>
    /// Asks for the prices of one dosage (its claim id) and package quantity near a zip code.
    /// </summary>
    public class DrugDiscountPricing
    {
        public string ClaimGpi { get; set; }
        public bool IsGeneric { get; set; }
        public decimal Quantity { get; set; }
        public string ZipCode { get; set; }
    }
}
