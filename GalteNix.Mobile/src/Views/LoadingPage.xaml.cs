/*
 * Code-behind for a Xamarin.Forms page whose content is declared in XAML.
 */
using GalteNix.Mobile.ViewModels;
using Xamarin.Forms;

namespace GalteNix.Mobile.Views
{
	public partial class LoadingPage : ContentPage
	{
		public LoadingPage()
		{
			// Loads the XAML-declared controls; without this call the page shows nothing.
			InitializeComponent();
		}
	}
}
