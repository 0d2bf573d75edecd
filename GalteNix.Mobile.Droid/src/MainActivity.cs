/*
 * Android entry point for the app. OnCreate starts the Essentials, current-activity and Forms
 * plugins, then loads the Prism App with an AndroidInitializer. Prism hands that initializer its
 * container, and the initializer registers the Android reminder, toast and maps services behind
 * the shared interfaces. Permission answers go to the Permissions plugin before the base activity
 * sees them.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using GalteNix.Mobile.Droid.Services.GoogleMaps;
using GalteNix.Mobile.Droid.Services.Message;
using GalteNix.Mobile.Droid.Services.Reminder;
using GalteNix.Mobile.Services.GoogleMaps;
using GalteNix.Mobile.Services.Message;
using GalteNix.Mobile.Services.Reminder;
using Plugin.CurrentActivity;
using Plugin.Permissions;
using Prism;
using Prism.Ioc;
using Xamarin.Forms.Platform.Android;

namespace GalteNix.Mobile.Droid
{
    /// <summary>
    /// The activity the launcher starts: sets up Essentials, the current-activity plugin and
    /// Forms, then shows the app.
    /// </summary>
    [Activity(Label = "GalteNix", Icon = "@mipmap/icon", MainLauncher = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Both plugins are set up before LoadApplication, so services the App resolves can
            // find this activity, such as MessageAndroid reading CrossCurrentActivity.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            LoadApplication(new App(new AndroidInitializer()));
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            // Plugin.Permissions completes its pending permission requests only when the results
            // are forwarded here.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }

    /// <summary>
    /// Registers the Android implementations of the shared services.
    /// </summary>
    public class AndroidInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Register is transient in Prism, so each resolve of these interfaces gets a new
            // instance.
            containerRegistry.Register<IReminderService, ReminderService>();
            containerRegistry.Register<IMessage, MessageAndroid>();
            containerRegistry.Register<IGoogleMapsService, GoogleMapsService>();
        }
    }
}
