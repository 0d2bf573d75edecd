using Xamarin.Forms.Xaml;

namespace GalteNix.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage
    {
        public AboutPage()
        {
            // Loads the XAML layout; Prism autowires the view model whose PhoneCommand dials.
            InitializeComponent();
        }
    }
}
