/*
 * Code-behind for a search page that runs the search bar's command once typing pauses, and asks
 * the bound SearchPageViewModel for more suggestions when the list's last item scrolls into view.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using GalteNix.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalteNix.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchPage : ContentPage
    {
        public SearchPageViewModel ViewModel
        {
            get => (SearchPageViewModel)BindingContext;
        }
        public SearchPage()
        {
            InitializeComponent();

            // Track must follow InitializeComponent, which creates the nameSearchBar it subscribes
            // to.
            Track();
        }

        private void Track()
        {
            // Throttle emits only after 0.7 seconds without another text change, so quickly typing
            // "asp" runs one search, for "asp".
            Observable.FromEventPattern<TextChangedEventArgs>(x => nameSearchBar.TextChanged += x, x => nameSearchBar.TextChanged -= x)
                    .Throttle(System.TimeSpan.FromSeconds(0.7), Scheduler.TaskPool)
                    .Select(sender => ((SearchBar)sender.Sender).Text)
                    .ObserveOn(SynchronizationContext.Current)
                    .Subscribe(text => nameSearchBar.SearchCommand?.Execute(text));

        }

        private async void MedicineNamesList_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var array = medicineNamesList.ItemsSource as System.Collections.IList;
            if (array.Count > 0)
            {
                // Loading more starts only when the appearing item is the current last element.
                if (e.Item == array[array.Count - 1])
                {
                    await (BindingContext as SearchPageViewModel).LoadMoreSuggestions();
                }
            }
        }
    }
}
