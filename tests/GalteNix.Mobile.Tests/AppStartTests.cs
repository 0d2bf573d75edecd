using System.Linq;
using Android.StandIn;
using Android.Support.Design.Widget;
using Android.Views;
using GalteNix.Mobile.Resx;
using GalteNix.Mobile.Views;
using Microsoft.AppCenter;
using Xamarin.Forms;
using Xunit;

namespace GalteNix.Mobile.Tests
{
    public class AppStartTests : PhoneTest
    {
        [Fact]
        public void StartShowsTheFourTabsWithEveryLabel()
        {
            var mainPage = StartApp();

            Assert.IsType<MainPage>(mainPage);
            Assert.Equal(new[] { AppResources.TabCardName, AppResources.TabSearchName, AppResources.TabRemindersName, AppResources.TabAboutName },
                mainPage.Children.Select(tab => tab.Title));
            Assert.Equal(new[] { "\uf09d", "\uf002", "\uf0f3", "\uf05a" },
                mainPage.Children.Select(tab => ((FontImageSource)tab.IconImageSource).Glyph));
            Assert.True(AppCenter.Configured);

            // Walks the rendered Android views from the page's root group to its first child, then
            // to that child's second child, which must be the bottom bar or the cast throws.
            var tabBar = (BottomNavigationView)((ViewGroup)((ViewGroup)mainPage.EffectControlProvider).GetChildAt(0)).GetChildAt(1);
            Assert.Equal(mainPage.Children.Select(tab => tab.Title), tabBar.ShownLabels);
        }

        [Fact]
        public void CardShowsTheSameMemberIdOnEveryStart()
        {
            StartApp();
            // The id is the first card label of exactly eight letters or digits, and a null Text
            // fails the ?. check; restarting with the same DataDirectory keeps the stored data.
            var memberId = Find<Label>(Screen, label => label.Text?.Length == 8 && label.Text.All(char.IsLetterOrDigit)).Text;

            Phone.Start(DataDirectory);
            StartApp();

            Assert.Matches("^[A-Z0-9]{8}$", memberId);
            Assert.Contains(Screen.Descendants().OfType<Label>(), label => label.Text == memberId);
        }

        [Fact]
        public void TappingAPhoneNumberOnAboutDialsIt()
        {
            StartApp();
            var about = ShowTab<AboutPage>();

            Tap(Find<Label>(about, label => label.Text == "1-800-555-0179"));

            // Single also proves that the tap started nothing besides the dial.
            var dial = Phone.StartedActivities.Single();
            Assert.Equal("android.intent.action.DIAL", dial.Action);
            Assert.Equal("tel:1-800-555-0179", dial.Data.ToString());
        }
    }
}
