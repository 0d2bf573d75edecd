namespace GalteNix.Mobile.Droid.Services.GoogleMaps
{
    using GalteNix.Mobile.Services.GoogleMaps;
    public partial class GoogleMapsService : IGoogleMapsService
    {
    }
}
