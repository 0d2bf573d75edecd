/*
 * Xamarin.Forms page whose constructor only runs InitializeComponent to build its layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalteNix.Mobile.Views
{
    public partial class AddReminderPage : ContentPage
    {
        public AddReminderPage()
        {
            InitializeComponent();
        }
    }
}
