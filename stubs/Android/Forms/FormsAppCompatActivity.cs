// Plain stand-in for the Xamarin.Forms Android platform: the activity that shows a Forms app,
// raising Appearing and Disappearing as pages come into view, presenting alerts and modal pages,
// and attaching platform effects, as the renderers would.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.StandIn;
using Android.Support.Design.Widget;
using ViewGroup = Android.Views.ViewGroup;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        protected void LoadApplication(Application application) => new Platform(application);
    }

    public abstract class PlatformEffect : PlatformEffect<ViewGroup, global::Android.Views.View>
    {
    }

    /// <summary>
    /// Keeps the pages in view: the top modal page, else the main page, down through each
    /// navigation page's and tabbed page's current page.
    /// </summary>
    internal class Platform : INavigation
    {
        private static Platform _current;
        private readonly Application _application;
        private readonly List<Page> _modalStack = new List<Page>();
        private readonly HashSet<Element> _hooked = new HashSet<Element>();
        private List<Page> _shown = new List<Page>();

        public Platform(Application application)
        {
            // One app is shown at a time: the alerts of an app loaded earlier are no longer answered.
            if (_current != null)
                MessagingCenter.Unsubscribe<Page, AlertArguments>(_current, Page.AlertSignalName);
            _current = this;
            _application = application;
            application.NavigationProxy.Inner = this;
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    Update();
            };
            application.DescendantAdded += (sender, e) => Hook(e.Element);
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, OnAlert);
            Update();
        }

        public IReadOnlyList<Page> ModalStack => _modalStack;

        public IReadOnlyList<Page> NavigationStack => new List<Page>();

        public Task PushModalAsync(Page page) => PushModalAsync(page, true);

        public Task PushModalAsync(Page page, bool animated)
        {
            _modalStack.Add(page);
            Update();
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);

        public Task<Page> PopModalAsync(bool animated)
        {
            var page = _modalStack.Last();
            _modalStack.Remove(page);
            Update();
            return Task.FromResult(page);
        }

        public void InsertPageBefore(Page page, Page before) => throw NotSupported();

        public Task<Page> PopAsync() => throw NotSupported();

        public Task<Page> PopAsync(bool animated) => throw NotSupported();

        public Task PopToRootAsync() => throw NotSupported();

        public Task PopToRootAsync(bool animated) => throw NotSupported();

        public Task PushAsync(Page page) => throw NotSupported();

        public Task PushAsync(Page page, bool animated) => throw NotSupported();

        public void RemovePage(Page page) => throw NotSupported();

        private static System.InvalidOperationException NotSupported() =>
            new System.InvalidOperationException("Only modal navigation is supported globally on Android; use a NavigationPage.");

        private void OnAlert(Page sender, AlertArguments arguments)
        {
            Phone.Alerts.Add(arguments);
            var answer = Phone.AlertAnswers.Count > 0 && Phone.AlertAnswers.Dequeue();
            Phone.Post(() => arguments.SetResult(answer));
        }

        /// <summary>
        /// Sends Disappearing to the pages that left the view, leaf first, and Appearing to the ones
        /// that came into it, root first.
        /// </summary>
        private void Update()
        {
            var shown = new List<Page>();
            for (var page = _modalStack.LastOrDefault() ?? _application.MainPage; page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
                shown.Add(page);

            foreach (var page in _shown.Except(shown).Reverse())
                page.SendDisappearing();
            foreach (var page in shown)
            {
                Hook(page);
                page.IsPlatformEnabled = true;
            }
            foreach (var page in shown.Except(_shown))
                page.SendAppearing();
            _shown = shown;
        }

        private void Hook(Element element)
        {
            foreach (var added in new[] { element }.Concat(element.Descendants()))
            {
                if (!_hooked.Add(added))
                    continue;
                if (added is NavigationPage navigationPage)
                {
                    navigationPage.Pushed += (sender, e) => Update();
                    navigationPage.Popped += (sender, e) => Update();
                    navigationPage.PoppedToRoot += (sender, e) => Update();
                }
                if (added is TabbedPage tabbedPage)
                    Render(tabbedPage);
            }
        }

        private void Render(TabbedPage tabbedPage)
        {
            var renderer = new TabbedPageRenderer(tabbedPage.Children.Select(c => c.Title));
            tabbedPage.CurrentPageChanged += (sender, e) =>
            {
                renderer.TabBar.SelectedIndex = tabbedPage.Children.IndexOf(tabbedPage.CurrentPage);
                Update();
            };
            tabbedPage.EffectControlProvider = renderer;
        }
    }

    /// <summary>
    /// A tabbed page laid out as Android does: its first child's second child is the bottom tab
    /// bar. Effects of the page are attached to it as their container.
    /// </summary>
    public class TabbedPageRenderer : ViewGroup, IEffectControlProvider
    {
        public TabbedPageRenderer(IEnumerable<string> titles) : this(new BottomNavigationView(titles))
        {
        }

        private TabbedPageRenderer(BottomNavigationView tabBar) : base(new ViewGroup(new ViewGroup(), tabBar))
        {
            TabBar = tabBar;
        }

        internal BottomNavigationView TabBar { get; }

        void IEffectControlProvider.RegisterEffect(Effect effect)
        {
            if (effect is PlatformEffect platformEffect)
            {
                platformEffect.SetContainer(this);
                platformEffect.SetControl(this);
            }
        }
    }
}
