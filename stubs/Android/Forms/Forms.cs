// Plain stand-in for the Xamarin.Forms Android platform: Forms.Init gives Forms its platform
// services (Android, main-thread dispatch, a ticker, system resources) on the phone stand-in.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.StandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Makes the calling thread Forms' main thread, gives Forms the phone's services and
        /// registers the effects that the loaded assemblies export.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Phone.EnterMainThread();
            Device.PlatformServices = new AndroidPlatformServices();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Registrar.RegisterAll(new Type[0]);
            IsInitialized = true;
        }

        private class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        private class AndroidPlatformServices : IPlatformServices
        {
            private static readonly HttpClient _httpClient = new HttpClient();

            public bool IsInvokeRequired => !Phone.IsMainThread;

            /// <summary>
            /// The theme is fixed to Light here, unlike Forms on Android, which follows the phone's
            /// dark mode setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => Phone.Post(action);

            public Ticker CreateTicker() => new AndroidTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create())
                    return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "");
            }

            /// <summary>
            /// Android's text sizes in scaled pixels.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                // The element type and useOldSizes are ignored. Every size after Large, such as
                // Title or Body, falls back to 14, while Forms gives those sizes their own values.
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    default: return 14;
                }
            }

            /// <summary>
            /// Every name gives Color.Default here, whereas Forms on Android looks the name up
            /// among the platform's colors.
            /// </summary>
            public Color GetNamedColor(string name) => Color.Default;

            /// <summary>
            /// The cancellation token is ignored, so a download started here cannot be cancelled.
            /// </summary>
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => _httpClient.GetStreamAsync(uri);

            /// <summary>
            /// Runs <paramref name="callback"/> on the main thread every interval while it returns true.
            /// </summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => Phone.Post(() =>
                {
                    if (!callback())
                        timer.Dispose();
                }), null, interval, interval);
            }

            /// <summary>
            /// No native view is measured here; every view reports a zero size.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);

            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("The app keeps no Forms properties.");

            public void OpenUriAction(Uri uri) => Phone.ApplicationContext.StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(uri.ToString())));

            public void QuitApplication() => throw new NotSupportedException("Android apps do not quit themselves.");
        }

        /// <summary>
        /// Drives animations about sixty times a second on the main thread.
        /// </summary>
        private class AndroidTicker : Ticker
        {
            private Timer _timer;

            protected override void EnableTimer() =>
                _timer = new Timer(_ => Phone.Post(() => SendSignals(-1)), null, 16, 16);

            protected override void DisableTimer()
            {
                _timer?.Dispose();
                _timer = null;
            }
        }
    }
}
