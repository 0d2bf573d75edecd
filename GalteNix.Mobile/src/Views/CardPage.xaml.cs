/*
 * Code-behind for a XAML page compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace GalteNix.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardPage
    {
        public CardPage()
        {
            // Builds the page's element tree from its XAML.
            InitializeComponent();
        }
    }
}
