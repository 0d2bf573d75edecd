/*
 * Gives the main page a fixed title and otherwise relies on the base view model for navigation and
 * dialogs.
 */
using Prism.Navigation;
using Prism.Services;

namespace GalteNix.Mobile.ViewModels
{
    public class MainPageViewModel : ViewModelBase
    {
        public MainPageViewModel(INavigationService navigationService, 
            IPageDialogService pageDialogService) : base(navigationService, pageDialogService)
        {
            Title = "Main Page";
        }
    }
}
