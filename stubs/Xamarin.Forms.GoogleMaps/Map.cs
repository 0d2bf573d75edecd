// Stand-in for Xamarin.Forms.GoogleMaps (not served here): the map control with its pins and the
// region it shows, positions and distances, and a geocoder.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Xamarin.Forms.GoogleMaps
{
    public enum MapType
    {
        Street,
        Satellite,
        Hybrid,
        None
    }

    public enum PinType
    {
        Generic,
        Place,
        SavedPin,
        SearchResult
    }

    /// <summary>
    /// A map view; <see cref="VisibleRegion"/> is the region it was last moved to.
    /// </summary>
    public class Map : View
    {
        public MapType MapType { get; set; }

        public bool IsShowingUser { get; set; }

        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();

        public MapSpan VisibleRegion { get; private set; }

        public void MoveToRegion(MapSpan mapSpan, bool animate = true) => VisibleRegion = mapSpan;
    }

    public class Pin
    {
        public PinType Type { get; set; }

        public Position Position { get; set; }

        public string Label { get; set; }
    }

    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public struct Distance
    {
        private const double MetersPerMile = 1609.344;

        private Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public double Miles => Meters / MetersPerMile;

        public static Distance FromMiles(double miles) => new Distance(miles * MetersPerMile);
    }

    /// <summary>
    /// A region of the map: a centre and the radius around it that it shows.
    /// </summary>
    public class MapSpan
    {
        private MapSpan(Position center, Distance radius)
        {
            Center = center;
            Radius = radius;
        }

        public Position Center { get; }

        public Distance Radius { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan(center, radius);
    }

    /// <summary>
    /// Places an address through the phone's geocoder.
    /// </summary>
    public class Geocoder
    {
        public async Task<IEnumerable<Position>> GetPositionsForAddressAsync(string address)
        {
            var locations = await Geocoding.GetLocationsAsync(address);
            return locations.Select(l => new Position(l.Latitude, l.Longitude)).ToList();
        }
    }
}
