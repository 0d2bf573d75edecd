using System.Collections.Generic;

namespace GalteNix.Mobile.Models.PharmacyPricing.Response
{
    /// <summary>
    /// One page of medicine names and the number of pages there are.
    /// </summary>
    public class DrugSuggestionsResult
    {
        public List<string> Names { get; set; } = new List<string>();
        public int PageCount { get; set; }
    }
}
