/*
 * Code-behind for a Xamarin.Forms page whose layout is declared in XAML.
 */
using Xamarin.Forms;

namespace GalteNix.Mobile.Views {
    public partial class RemindersPage : ContentPage {

        public RemindersPage() {
            // Loads the XAML layout; the page has no content before this runs.
            this.InitializeComponent();
        }
    }
}
