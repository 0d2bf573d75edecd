/*
 * Code-behind for a Xamarin.Forms page that builds its XAML-declared layout when constructed.
 */
#pragma warning disable 1591

namespace GalteNix.Mobile.Views {
    
    
    /// <summary>
    /// DrugStoreDetailPage
    /// </summary>
    public partial class DrugStoreDetailPage : global::Xamarin.Forms.ContentPage {
        public DrugStoreDetailPage() {
            // Loads the page's XAML markup, so it runs before anything else in the constructor.
            this.InitializeComponent();
        }
    }
}
