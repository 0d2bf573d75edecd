using System.Collections.Generic;
using MvvmHelpers;
using Prism.Navigation;
using Prism.Services;

namespace GalteNix.Mobile.ViewModels
{
    /// <summary>
    /// Base of the page view models: Title and IsBusy come from MvvmHelpers, navigation and
    /// dialogs from Prism, and Errors holds the validation messages to show.
    /// </summary>
    public class ViewModelBase : BaseViewModel, INavigatingAware
    {
        public ViewModelBase(INavigationService navigationService, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            PageDialogService = pageDialogService;
        }

        protected INavigationService NavigationService { get; }

        protected IPageDialogService PageDialogService { get; }

        public List<string> Errors { get; } = new List<string>();

        /// <summary>
        /// Receives the navigation parameters before the page is shown.
        /// </summary>
        public virtual void OnNavigatingTo(INavigationParameters parameters)
        {
        }
    }
}
