// Stand-in for Prism.Forms (not served here): the application base that builds the container,
// lets the platform and the app register, then starts the app.
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Prism
{
    /// <summary>
    /// Registers through the platform initializer and <see cref="RegisterTypes"/>, wires view
    /// models to pages, then calls <see cref="OnInitialized"/>.
    /// </summary>
    public abstract class PrismApplicationBase : Application
    {
        protected PrismApplicationBase(IPlatformInitializer platformInitializer)
        {
            var container = CreateContainerExtension();
            container.RegisterSingleton<IPageDialogService, PageDialogService>();
            platformInitializer?.RegisterTypes(container);
            RegisterTypes(container);
            container.FinalizeExtension();

            // Each view model gets a navigation service tied to the page it is wired to.
            ViewModelLocator.ViewModelFactory = (view, type) =>
                container.Resolve(type, new PageNavigationService(container, view as Page));
            NavigationService = new PageNavigationService(container, null);
            OnInitialized();
        }

        protected INavigationService NavigationService { get; }

        protected abstract IContainerExtension CreateContainerExtension();

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }

    /// <summary>
    /// Lets the platform project register its own services before the app does.
    /// </summary>
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }
}
