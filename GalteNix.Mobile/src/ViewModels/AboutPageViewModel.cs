/*
 * Exposes one command that opens the device phone dialer with whatever string the view passes as
 * its command parameter.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;

namespace GalteNix.Mobile.ViewModels
{
    public class AboutPageViewModel : ViewModelBase
    {
        public AboutPageViewModel(INavigationService navigationService,
            IPageDialogService pageDialogService) : base(navigationService, pageDialogService)
        {
            PhoneCommand = new DelegateCommand<string>(ExecutePhoneCommand);
        }

        public DelegateCommand<string> PhoneCommand { get; }

        private void ExecutePhoneCommand(string param)
        {
            // The parameter goes to the dialer unchanged, with no check on its format here.
            PhoneDialer.Open(param);
        }
    }
}
