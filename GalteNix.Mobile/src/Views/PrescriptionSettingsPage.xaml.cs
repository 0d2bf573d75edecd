/*
 * Code-behind for a Xamarin.Forms page whose layout is defined in XAML.
 */
using Xamarin.Forms;

namespace GalteNix.Mobile.Views
{
    public partial class PrescriptionSettingsPage : ContentPage
    {
        public PrescriptionSettingsPage()
        {
            // Builds the controls from the XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
