using Xamarin.Forms;

namespace GalteNix.Mobile.Effects
{
    /// <summary>
    /// Keeps every tab label of the bottom tab bar shown; each platform exports it as
    /// "GalteNix.NoShiftEffect".
    /// </summary>
    public class NoShiftEffect : RoutingEffect
    {
        public const string EffectId = "GalteNix.NoShiftEffect";

        public NoShiftEffect() : base(EffectId)
        {
        }
    }
}
