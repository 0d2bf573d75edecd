/*
 * Provides a member id read from preferences; on first use it generates eight random uppercase
 * letters or digits and saves them, so later visits show the same id.
 */
using System;
using System.Linq;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;

namespace GalteNix.Mobile.ViewModels
{
    public class CardPageViewModel : ViewModelBase
    {
        public CardPageViewModel(INavigationService navigationService, 
            IPageDialogService pageDialogService) : base(navigationService, pageDialogService)
        {
            SetMemberId();
        }
        
        public string MemberId { get; set; } 

        private void SetMemberId()
        {
            MemberId = Preferences.Get("member_id", "");

            if (String.IsNullOrEmpty(MemberId))
            {
                const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
                // Seeding from a new GUID's hash makes instances created close together unlikely
                // to share a random sequence.
                Random random = new Random(Guid.NewGuid().GetHashCode());
                MemberId = new string(Enumerable.Repeat(chars, 8)
                    .Select(s => s[random.Next(s.Length)]).ToArray());
                Preferences.Set("member_id", MemberId);
            }
        }
    }
}
