using System.Threading.Tasks;

namespace GalteNix.Mobile.Services.GoogleMaps
{
    /// <summary>
    /// Opens a position in the Google Maps app.
    /// </summary>
    public interface IGoogleMapsService
    {
        Task OpenAppAsync(Xamarin.Essentials.Location location);
    }
}
