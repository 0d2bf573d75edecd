// Stand-in for Prism.Forms (not served here): navigation by page name with parameters.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Ioc;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public interface INavigationParameters
    {
        object this[string key] { get; }

        bool ContainsKey(string key);
    }

    /// <summary>
    /// Values handed to the target view model's <see cref="INavigatingAware.OnNavigatingTo"/>.
    /// </summary>
    public class NavigationParameters : Dictionary<string, object>, INavigationParameters
    {
    }

    /// <summary>
    /// Implemented by view models that read the parameters before their page is shown.
    /// </summary>
    public interface INavigatingAware
    {
        void OnNavigatingTo(INavigationParameters parameters);
    }

    public interface INavigationResult
    {
        bool Success { get; }

        Exception Exception { get; }
    }

    public interface INavigationService
    {
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);

        Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);
    }

    /// <summary>
    /// Navigates from the page it is tied to; without a page, an absolute path such as
    /// <c>NavigationPage/MainPage</c> becomes the application's main page. Failures are returned,
    /// not thrown.
    /// </summary>
    public class PageNavigationService : INavigationService
    {
        private readonly IContainerExtension _container;
        private readonly Page _page;

        public PageNavigationService(IContainerExtension container, Page page)
        {
            _container = container;
            _page = page;
        }

        public async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            try
            {
                var segments = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                parameters = parameters ?? new NavigationParameters();

                if (_page == null || name.StartsWith("/"))
                {
                    var root = CreatePage(segments[0], parameters);
                    var current = root;
                    foreach (var segment in segments.Skip(1))
                    {
                        var page = CreatePage(segment, parameters);
                        if (current is NavigationPage navigationPage)
                            await navigationPage.PushAsync(page, false);
                        current = page;
                    }
                    Application.Current.MainPage = root;
                    return new NavigationResult(null);
                }

                // "../Name" shows Name in place of the current page.
                var replaceCurrent = segments[0] == "..";
                var target = CreatePage(segments.Last(), parameters);
                if (useModalNavigation ?? !(_page.Parent is NavigationPage))
                    await _page.Navigation.PushModalAsync(target, animated);
                else
                    await _page.Navigation.PushAsync(target, animated);

                if (replaceCurrent)
                    _page.Navigation.RemovePage(_page);
                return new NavigationResult(null);
            }
            catch (Exception ex)
            {
                return new NavigationResult(ex);
            }
        }

        /// <summary>
        /// Pops the page it is tied to: from the modal stack when it was shown modally (or when
        /// asked to), else from its navigation page.
        /// </summary>
        public async Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            try
            {
                if (useModalNavigation ?? !(_page.Parent is NavigationPage))
                    await _page.Navigation.PopModalAsync(animated);
                else
                    await _page.Navigation.PopAsync(animated);
                return new NavigationResult(null);
            }
            catch (Exception ex)
            {
                return new NavigationResult(ex);
            }
        }

        private Page CreatePage(string name, INavigationParameters parameters)
        {
            if (!IContainerRegistryExtensions.NavigationPages.TryGetValue(name, out var pageType))
                throw new InvalidOperationException($"No page is registered for navigation as '{name}'.");

            var page = (Page)_container.Resolve(pageType);
            if (ViewModelLocator.GetAutowireViewModel(page) == null)
                ViewModelLocator.SetAutowireViewModel(page, true);
            (page.BindingContext as INavigatingAware)?.OnNavigatingTo(parameters);
            return page;
        }

        private class NavigationResult : INavigationResult
        {
            public NavigationResult(Exception exception)
            {
                Exception = exception;
            }

            public bool Success => Exception == null;

            public Exception Exception { get; }
        }
    }
}
