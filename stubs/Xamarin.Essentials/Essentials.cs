// Stand-in for the phone's half of Xamarin.Essentials (the package's netstandard assembly only
// throws): the members the app calls, over the phone stand-in. Preferences persist in a file in
// the app's data folder; the geocoder reads a small gazetteer; the dialer and the maps app are
// started as Android intents, which the phone records.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.StandIn;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        internal static Activity CurrentActivity { get; private set; }

        public static void Init(Activity activity, Bundle bundle) => CurrentActivity = activity;

        internal static void StartActivity(string action, string uri) =>
            CurrentActivity.StartActivity(new Intent(action, Android.Net.Uri.Parse(uri)));
    }

    public static class FileSystem
    {
        public static string AppDataDirectory => Phone.DataDirectory;
    }

    /// <summary>
    /// Kept as Android keeps shared preferences: an XML map in the app's data folder.
    /// </summary>
    public static class Preferences
    {
        private static string FilePath => Path.Combine(Phone.DataDirectory, "shared_prefs", "xamarinessentials.xml");

        public static string Get(string key, string defaultValue) => Read(key) ?? defaultValue;

        public static bool Get(string key, bool defaultValue) => bool.TryParse(Read(key), out var value) ? value : defaultValue;

        public static void Set(string key, string value) => Write(key, value);

        public static void Set(string key, bool value) => Write(key, value.ToString());

        private static XDocument Load() => File.Exists(FilePath) ? XDocument.Load(FilePath) : new XDocument(new XElement("map"));

        private static string Read(string key) =>
            (string)Load().Root.Elements("entry").FirstOrDefault(e => (string)e.Attribute("name") == key);

        private static void Write(string key, string value)
        {
            var document = Load();
            document.Root.Elements("entry").Where(e => (string)e.Attribute("name") == key).Remove();
            document.Root.Add(new XElement("entry", new XAttribute("name", key), value));
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            document.Save(FilePath);
        }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public class Placemark
    {
        public string PostalCode { get; set; }
    }

    public static class Geolocation
    {
        public static Task<Location> GetLastKnownLocationAsync()
        {
            var known = Phone.LastKnownLocation;
            return Task.FromResult(known == null ? null : new Location(known.Value.Latitude, known.Value.Longitude));
        }
    }

    /// <summary>
    /// Places an address or a postal code, and names the postal code of the nearest known place
    /// within about 20 km, from the gazetteer.
    /// </summary>
    public static class Geocoding
    {
        private static readonly List<(string Name, string PostalCode, Location Location)> _places = LoadPlaces();

        /// <summary>
        /// Unlike the platform geocoder behind the real call, this matches only a whole gazetteer
        /// name, trimmed and ignoring case; any other text, or null, gives an empty list.
        /// </summary>
        public static Task<IEnumerable<Location>> GetLocationsAsync(string address) =>
            Task.FromResult(_places.Where(p => string.Equals(p.Name, address?.Trim(), StringComparison.OrdinalIgnoreCase)).Select(p => p.Location));

        /// <summary>
        /// Returns at most one placemark, with only PostalCode set: the nearest entry under 0.2
        /// degrees of plain latitude/longitude distance, or none. The real call asks the platform
        /// geocoder instead.
        /// </summary>
        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(Location location) =>
            Task.FromResult(_places
                .Select(p => (Place: p, Distance: Math.Sqrt(Math.Pow(p.Location.Latitude - location.Latitude, 2) + Math.Pow(p.Location.Longitude - location.Longitude, 2))))
                .Where(p => p.Distance < 0.2)
                .OrderBy(p => p.Distance)
                .Take(1)
                .Select(p => new Placemark { PostalCode = p.Place.PostalCode }));

        private static List<(string, string, Location)> LoadPlaces()
        {
            using (var reader = new StreamReader(typeof(Geocoding).Assembly.GetManifestResourceStream("gazetteer.tsv")))
                return reader.ReadToEnd().Split('\n')
                    .Where(line => line.Length > 0 && !line.StartsWith("#"))
                    .Select(line => line.Split('\t'))
                    .Select(f => (f[0], f[1], new Location(double.Parse(f[2], CultureInfo.InvariantCulture), double.Parse(f[3], CultureInfo.InvariantCulture))))
                    .ToList();
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number) => Platform.StartActivity(Intent.ActionDial, $"tel:{number}");
    }

    public static class Launcher
    {
        /// <summary>
        /// Checks the scheme against the phone's list of installed schemes instead of asking
        /// Android whether an activity handles the URI, as the real call does.
        /// </summary>
        public static Task<bool> CanOpenAsync(string uri) => Task.FromResult(Phone.InstalledSchemes.Contains(new Uri(uri).Scheme));
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
    }

    public static class Map
    {
        public static Task OpenAsync(double latitude, double longitude, MapLaunchOptions options)
        {
            var position = string.Format(CultureInfo.InvariantCulture, "{0},{1}", latitude, longitude);
            Platform.StartActivity(Intent.ActionView, $"geo:{position}?q={position}({options.Name})");
            return Task.CompletedTask;
        }
    }
}
