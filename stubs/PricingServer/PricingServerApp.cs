// Part of the stand-in for the drug pricing server that can't be had here.
using System.Text.Json;

namespace PricingServer
{
    /// <summary>Builds the stand-in pricing server: drug name suggestions, drug details and pharmacy prices.</summary>
    public static class PricingServerApp
    {
        private const string DefaultUrls = "http://127.0.0.1:5080";
        private const string DefaultApiKey = "local-dev-key";

        /// <summary>
        /// Builds the app from the standard configuration sources (command line such as
        /// <c>--urls http://127.0.0.1:5080 --ApiKey xyz --DataFile path</c>, ASPNETCORE_ environment
        /// variables). Defaults: urls http://127.0.0.1:5080, ApiKey local-dev-key, embedded data.json.
        /// With port 0, after <c>await app.StartAsync()</c> <c>app.Urls</c> holds the bound address
        /// (e.g. http://127.0.0.1:41234): it reads the server's IServerAddressesFeature, which Kestrel
        /// rewrites with the real port once it is listening.
        /// </summary>
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            if (string.IsNullOrWhiteSpace(builder.Configuration["urls"]))
                builder.WebHost.UseUrls(DefaultUrls);

            var apiKey = builder.Configuration["ApiKey"];
            if (string.IsNullOrEmpty(apiKey))
                apiKey = DefaultApiKey;
            var data = PricingData.Load(builder.Configuration["DataFile"]);

            var app = builder.Build();
            app.Use(async (context, next) =>
            {
                if (context.Request.Headers["X-Api-Key"] != apiKey)
                {
                    await Results.Text("Invalid API key.", statusCode: StatusCodes.Status401Unauthorized).ExecuteAsync(context);
                    return;
                }
                await next(context);
            });

            app.MapGet("/api/drugs/suggestions", (string name, int? page) => Suggestions(data, name, page ?? 1));
            app.MapGet("/api/drugs/details", (string name) => Details(data, name));
            app.MapPost("/api/pricing", (HttpRequest request) => Pricing(data, request));
            return app;
        }

        private static IResult Suggestions(PricingData data, string name, int page)
        {
            var text = name?.Trim() ?? "";
            var names = text.Length == 0 ? new List<string>() : data.NamesContaining(text);
            if (names.Count == 0)
                return NotFound($"No medicine name contains '{text}'.");
            if (page < 1)
                return Results.Text("Page numbers start at 1.", statusCode: StatusCodes.Status400BadRequest);

            var pageCount = (names.Count + PricingData.PageSize - 1) / PricingData.PageSize;
            var pageNames = names.Skip((page - 1) * PricingData.PageSize).Take(PricingData.PageSize);
            return Results.Ok(new { names = pageNames, pageCount });
        }

        private static IResult Details(PricingData data, string name)
        {
            var text = name?.Trim() ?? "";
            var medicine = data.FindMedicine(text);
            if (medicine == null)
                return NotFound($"No medicine named '{text}'.");

            var details = medicine.Variants.OrderBy(v => v.Type == "Brand" ? 0 : 1).Select(v => new
            {
                name = v.Name,
                type = v.Type,
                nameWithType = $"{v.Name} ({v.Type})",
                dosageForms = v.Dosages.Select(d => d.Form).Distinct().Select(f => new { value = f }),
                quantities = v.Dosages.Select(d => new { claimId = d.ClaimId, value = d.Strength, dosageFormName = d.Form }),
                packageQuantities = v.Dosages.SelectMany(d => d.Packages.Select(p => new { claimId = d.ClaimId, value = p })),
            });
            return Results.Ok(new { details });
        }

        private static async Task<IResult> Pricing(PricingData data, HttpRequest request)
        {
            PricingRequest body;
            try
            {
                body = await JsonSerializer.DeserializeAsync<PricingRequest>(request.Body, JsonSerializerOptions.Web, request.HttpContext.RequestAborted);
            }
            catch (JsonException)
            {
                body = null;
            }
            if (body == null || string.IsNullOrWhiteSpace(body.ClaimGpi) || string.IsNullOrWhiteSpace(body.ZipCode) || body.Quantity <= 0)
                return Results.Text("Expected a JSON body with claimGpi, quantity > 0 and zipCode.", statusCode: StatusCodes.Status400BadRequest);

            var zipCode = body.ZipCode.Trim();
            var prices = data.PricesNear(zipCode, body.ClaimGpi.Trim())
                .Select(x => new
                {
                    pharmacy = x.Pharmacy.Name,
                    price = (double)Math.Round(x.UnitPrice * body.Quantity + x.Pharmacy.DispensingFee, 2, MidpointRounding.AwayFromZero),
                    phoneNumber = x.Pharmacy.PhoneNumber,
                    street1 = x.Pharmacy.Street1,
                    street2 = x.Pharmacy.Street2 ?? "",
                    city = x.Pharmacy.City,
                    state = x.Pharmacy.State,
                    zipCode = x.Pharmacy.ZipCode,
                })
                .OrderBy(p => p.price)
                .ToList();
            if (prices.Count == 0)
                return NotFound($"No drug stores near {zipCode} price this medicine.");
            return Results.Ok(new { drugPricing = prices });
        }

        private static IResult NotFound(string message)
        {
            return Results.Text(message, statusCode: StatusCodes.Status404NotFound);
        }

        /// <summary>The body of POST /api/pricing; isGeneric is accepted and ignored.</summary>
        private sealed class PricingRequest
        {
            public string ClaimGpi { get; set; }
            public bool IsGeneric { get; set; }
            public decimal Quantity { get; set; }
            public string ZipCode { get; set; }
        }
    }
}
