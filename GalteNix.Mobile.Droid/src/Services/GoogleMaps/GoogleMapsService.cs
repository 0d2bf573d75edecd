/*
 * Opens Google Maps turn-by-turn navigation to a location by starting an activity from the current
 * foreground activity; the work is synchronous, so the returned task is already complete.
 */
namespace GalteNix.Mobile.Droid.Services.GoogleMaps
{
    using System.Globalization;
    using System.Threading.Tasks;
    using Android.Content;
    using GalteNix.Mobile.Services.GoogleMaps;
    using Plugin.CurrentActivity;
    public partial class GoogleMapsService : IGoogleMapsService
    {
        /// <summary>
        /// Opens the position in the Google Maps app, ready to navigate there.
        /// </summary>
        public Task OpenAppAsync(Xamarin.Essentials.Location location)
        {
            // Invariant culture keeps a decimal point in the coordinates, e.g. 52.5,13.4, whatever
            // the device locale.
            var uri = string.Format(CultureInfo.InvariantCulture, "google.navigation:q={0},{1}", location.Latitude, location.Longitude);
            var intent = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(uri)).SetPackage("com.google.android.apps.maps");
            CrossCurrentActivity.Current.Activity.StartActivity(intent);
            return Task.CompletedTask;
        }
    }
}
