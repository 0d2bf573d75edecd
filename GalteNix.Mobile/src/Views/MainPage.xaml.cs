/*
 * Main tabbed page using Iconize's tabbed page, with its layout defined in XAML.
 */
using Plugin.Iconize;

namespace GalteNix.Mobile.Views
{
  public partial class MainPage : IconTabbedPage
  {
    public MainPage()
    {
      // Loads the controls declared in the page's XAML.
      InitializeComponent();
    }
  }
}
