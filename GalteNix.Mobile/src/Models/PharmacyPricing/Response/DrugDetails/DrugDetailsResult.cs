using System.Collections.Generic;

namespace GalteNix.Mobile.Models.PharmacyPricing.Response.DrugDetails
{
    /// <summary>
    /// The variants of one medicine, e.g. its brand and its generic.
    /// </summary>
    public class DrugDetailsResult
    {
        public List<Detail> Details { get; set; } = new List<Detail>();
    }

    public class Detail
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string NameWithType { get; set; }
        public List<DosageForm> DosageForms { get; set; } = new List<DosageForm>();
        public List<Quantity> Quantities { get; set; } = new List<Quantity>();
        public List<Packagequantity> PackageQuantities { get; set; } = new List<Packagequantity>();
    }

    public class DosageForm
    {
        public string Value { get; set; }
    }

    /// <summary>
    /// A dosage, e.g. "10 mg", of one dosage form; its claim id names it when pricing.
    /// </summary>
    public class Quantity
    {
        public string ClaimId { get; set; }
        public string Value { get; set; }
        public string DosageFormName { get; set; }
    }

    /// <summary>
    /// A package size offered for the dosage with the same claim id.
    /// </summary>
    public class Packagequantity
    {
        public string ClaimId { get; set; }
        public decimal Value { get; set; }
    }
}
