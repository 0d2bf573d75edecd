/*
 * Android effect, registered under the group and name below, that sets the bottom navigation view
 * to always show tab labels.
 */
using Android.Support.Design.Widget;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ResolutionGroupName("GalteNix")]
[assembly: ExportEffect(typeof(GalteNix.Mobile.Droid.Effects.NoShiftEffect), nameof(GalteNix.Mobile.Droid.Effects.NoShiftEffect))]

namespace GalteNix.Mobile.Droid.Effects
{
    public class NoShiftEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            // Expects the navigation bar to be the second child of the container's first child;
            // any other layout leaves it unchanged.
            if (!(Container.GetChildAt(0) is ViewGroup viewGroup)) { return; }
            if (!(viewGroup.GetChildAt(1) is BottomNavigationView navigation)) { return; }
            navigation.LabelVisibilityMode = LabelVisibilityMode.LabelVisibilityLabeled;
        }

        protected override void OnDetached()
        {
        }
    }
}
