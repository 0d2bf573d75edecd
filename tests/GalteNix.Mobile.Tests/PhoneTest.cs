using System;
using System.IO;
using System.Linq;
using Android.StandIn;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GalteNix.Mobile.Tests
{
    /// <summary>
    /// Each test gets a fresh stand-in phone with a data folder of its own, and acts on the app as
    /// a person would.
    /// </summary>
    public abstract class PhoneTest : IDisposable
    {
        protected PhoneTest()
        {
            Phone.Start(DataDirectory);
        }

        protected string DataDirectory { get; } = Path.Combine(Path.GetTempPath(), "galtenix-tests", Guid.NewGuid().ToString("N"));

        protected TabbedPage MainPage => (Application.Current?.MainPage as NavigationPage)?.CurrentPage as TabbedPage;

        /// <summary>
        /// The page on top in the visible tab, or the top modal page.
        /// </summary>
        protected Page Screen => Application.Current.MainPage.Navigation.ModalStack.LastOrDefault()
            ?? ((NavigationPage)MainPage.CurrentPage).CurrentPage;

        public virtual void Dispose()
        {
            Directory.Delete(DataDirectory, true);
        }

        /// <summary>
        /// Launches the app as the phone's launcher does and waits for its main page.
        /// </summary>
        protected TabbedPage StartApp()
        {
            Phone.Launch("GalteNix.Mobile.Droid");
            Phone.RunUntil(() => MainPage != null);
            return MainPage;
        }

        protected TPage ShowTab<TPage>() where TPage : Page
        {
            MainPage.CurrentPage = MainPage.Children.First(tab => ((NavigationPage)tab).RootPage is TPage);
            return (TPage)Screen;
        }

        protected TPage WaitFor<TPage>() where TPage : Page
        {
            Phone.RunUntil(() => Screen is TPage);
            return (TPage)Screen;
        }

        protected static T Find<T>(Element root, Func<T, bool> match = null) where T : Element =>
            root.Descendants().OfType<T>().First(match ?? (element => true));

        protected static void TapRow(ListView list, object item)
        {
            var index = list.ItemsSource.Cast<object>().ToList().IndexOf(item);
            list.NotifyRowTapped(index, list.TemplatedItems[index]);
        }

        protected static void Tap(View view)
        {
            foreach (var recognizer in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                recognizer.SendTapped(view);
        }
    }
}
