// Part of the stand-in for the drug pricing server that can't be had here.
using System.Text.Json;

namespace PricingServer
{
    /// <summary>The medicines and pharmacies the server answers from, as read from data.json.</summary>
    public sealed class PricingData
    {
        /// <summary>Names shown per page of suggestions.</summary>
        public const int PageSize = 5;

        public List<Medicine> Medicines { get; set; } = new();
        public List<Pharmacy> Pharmacies { get; set; } = new();

        /// <summary>Reads the file at <paramref name="path"/>, or the embedded data.json when it is blank.</summary>
        public static PricingData Load(string path)
        {
            using Stream stream = string.IsNullOrWhiteSpace(path)
                ? typeof(PricingData).Assembly.GetManifestResourceStream("data.json")
                : File.OpenRead(path);
            var data = JsonSerializer.Deserialize<PricingData>(stream, JsonSerializerOptions.Web);
            var claimIds = data.Medicines.SelectMany(m => m.Variants).SelectMany(v => v.Dosages).Select(d => d.ClaimId).ToList();
            if (claimIds.Distinct().Count() != claimIds.Count)
                throw new InvalidDataException("Every dosage needs its own claim id.");
            return data;
        }

        /// <summary>All brand and generic names containing <paramref name="text"/>, sorted.</summary>
        public List<string> NamesContaining(string text)
        {
            return Medicines.SelectMany(m => m.Variants).Select(v => v.Name)
                .Where(n => n.Contains(text, StringComparison.OrdinalIgnoreCase))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .Order(StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        /// <summary>The medicine one of whose variants is called <paramref name="name"/>, or null.</summary>
        public Medicine FindMedicine(string name)
        {
            return Medicines.FirstOrDefault(m => m.Variants.Any(v => string.Equals(v.Name, name, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>Pharmacies sharing the zip code's first three digits that price the claim id.</summary>
        public IEnumerable<(Pharmacy Pharmacy, decimal UnitPrice)> PricesNear(string zipCode, string claimId)
        {
            return Pharmacies
                .Where(p => zipCode.Length >= 3 && p.ZipCode.StartsWith(zipCode[..3], StringComparison.Ordinal))
                .Where(p => p.UnitPrices.ContainsKey(claimId))
                .Select(p => (p, p.UnitPrices[claimId]));
        }
    }

    /// <summary>One medicine: its brand and/or generic variant.</summary>
    public sealed class Medicine
    {
        public List<Variant> Variants { get; set; } = new();
    }

    /// <summary>A brand or generic variant of a medicine and the dosages it comes in.</summary>
    public sealed class Variant
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public List<Dosage> Dosages { get; set; } = new();
    }

    /// <summary>One strength in one dosage form, with its claim id and package sizes.</summary>
    public sealed class Dosage
    {
        public string ClaimId { get; set; }
        public string Form { get; set; }
        public string Strength { get; set; }
        public List<decimal> Packages { get; set; } = new();
    }

    /// <summary>A drug store, its dispensing fee and its unit price per claim id.</summary>
    public sealed class Pharmacy
    {
        public string Name { get; set; }
        public string PhoneNumber { get; set; }
        public string Street1 { get; set; }
        public string Street2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string ZipCode { get; set; }
        public decimal DispensingFee { get; set; }
        public Dictionary<string, decimal> UnitPrices { get; set; } = new();
    }
}
