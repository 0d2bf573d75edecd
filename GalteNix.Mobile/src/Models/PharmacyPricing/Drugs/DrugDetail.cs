using GalteNix.Mobile.Models.PharmacyPricing.Response.DrugDetails;

namespace GalteNix.Mobile.Models.PharmacyPricing.Drugs
{
    /// <summary>
    /// The medicine as chosen on the prescription settings page; its parts exist from the start
    /// so each picker can write into them.
    /// </summary>
    public class DrugDetail
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public DosageForm DosageForm { get; set; } = new DosageForm();
        public Quantity Quantity { get; set; } = new Quantity();
        public Packagequantity PackageQuantity { get; set; } = new Packagequantity();
    }
}
