/*
 * Searches drug names page by page and lets the user pick one to price. The search command resets
 * paging and loads page 1, while LoadMoreSuggestions appends further pages until the page count
 * reported by the last result is passed. Results are appended to the bound suggestions list, and
 * service exceptions become alert header, body, count and icon texts. Tapping a name sends it,
 * trimmed, to the loading page for prescription settings.
 */
using MvvmHelpers;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using GalteNix.Mobile.Exceptions;
using GalteNix.Mobile.Services.DrugPricing;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using GalteNix.Mobile.Enums;
using Microsoft.AppCenter.Crashes;

namespace GalteNix.Mobile.ViewModels
{
    public class SearchPageViewModel : ViewModelBase
    {
        private readonly IDrugPricingService _drugPricingService;
        /// <summary>
        /// The page to request next; a new search resets it to 1 and each non-empty result advances
        /// it by one.
        /// </summary>
        private int _nextPage;
        /// <summary>
        /// Total page count from the last non-empty result; 0 until one arrives.
        /// </summary>
        private int _pageCount;
        private bool _isHeaderVisible;
        private string _searchName;
        private string _medicineCount;
        private string _iconLabel;
        private ObservableRangeCollection<string> _suggestions;
        private string _alertMessageHeader;
        private string _alertMessageBody;
        private bool _isAlertMessageVisible;
        private bool _isDisclaimerVisible;

        public SearchPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IDrugPricingService drugPricingService)
                                :base(navigationService, pageDialogService)
        {
            SearchCommand = new DelegateCommand(ExecuteSearchCommandAsync);
            ItemTappedCommand = new DelegateCommand<string>(ExecuteItemSelectedCommand);
            _drugPricingService = drugPricingService;
            Suggestions = new ObservableRangeCollection<string>();
            
            // The disclaimer starts shown and is later shown only while the search text is blank.
            IsDisclaimerVisible = true;
        }

        public DelegateCommand SearchCommand { get; }
        public DelegateCommand<string> ItemTappedCommand { get; }

        public bool IsHeaderVisible
        {
            get { return _isHeaderVisible; }
            set { SetProperty(ref _isHeaderVisible, value); }
        }
        public string SearchName
        {
            get { return _searchName; }
            set { SetProperty(ref _searchName, value); }
        }

        public string MedicinesCount { get { return _medicineCount; } set { SetProperty(ref _medicineCount, value); } }

        public string IconLabel { get { return _iconLabel; } set { SetProperty(ref _iconLabel, value); } }

        public ObservableRangeCollection<string> Suggestions
        {
            get { return _suggestions; }
            set { SetProperty(ref _suggestions, value); }
        }

        public string AlertMessageHeader
        {
            get { return _alertMessageHeader; }
            set { SetProperty(ref _alertMessageHeader, value); }
        }
        public string AlertMessageBody
        {
            get { return _alertMessageBody; }
            set { SetProperty(ref _alertMessageBody, value); }
        }
        public bool IsAlertMessageVisible
        {
            get { return _isAlertMessageVisible; }
            set { SetProperty(ref _isAlertMessageVisible, value); }
        }

        public bool IsDisclaimerVisible
        {
            get { return _isDisclaimerVisible; }
            set { SetProperty(ref _isDisclaimerVisible, value); }
        }

        private async void ExecuteSearchCommandAsync()
        {
            // A search that arrives while a request is running is dropped instead of clearing the
            // list under it.
            if (IsBusy)
                return;

            InitializeAndClearSuggestionsList();
            await GetSuggestions();
        }

        private async Task GetSuggestions()
        {
            // Set before the try so the finally block clears it on every path, including the
            // blank-search return.
            IsBusy = true;
            try
            {
                IsDisclaimerVisible = string.IsNullOrWhiteSpace(SearchName);

                // Blank search text hides the alert and header and sends no request.
                if (string.IsNullOrWhiteSpace(SearchName))
                {
                    ShowAlertMessages(false);

                    return;
                }

                var drugSearchResult = await _drugPricingService.GetDrugSuggestionsByNameAsync(SearchName, _nextPage);

                // An empty page changes nothing: no alert, and _nextPage stays put, so the next
                // load asks for the same page again.
                if (drugSearchResult.Names.Any())
                {
                    Suggestions.AddRange(drugSearchResult.Names, NotifyCollectionChangedAction.Add);
                    _pageCount = drugSearchResult.PageCount;
                    _nextPage++;
                    IsAlertMessageVisible = false;
                    IsHeaderVisible = true;
                    MedicinesCount = $"{Suggestions.Count} medicine(s) found";
                    IconLabel = "fas-pills";
                }
            }
            catch (NotFoundException ex)
            {
                AlertMessageHeader = "No medicines found";
                // Earlier pages stay in Suggestions, so when a later page is not found the count
                // still includes them.
                MedicinesCount = $"{Suggestions.Count} medicine(s) found";
                IconLabel = "fas-pills";
                AlertMessageBody = ex.Content;
                ShowAlertMessages(true);
            }
            catch (NoConnectionException ex)
            {
                AlertMessageHeader = "Connection error";
                MedicinesCount = "Error";
                IconLabel = "fas-exclamation-triangle";
                AlertMessageBody = ex.Content;
                ShowAlertMessages(true);
            }
            catch (ServiceAuthenticationException ex)
            {
                AlertMessageHeader = "Unauthorized error";
                MedicinesCount = "Error";
                IconLabel = "fas-exclamation-triangle";
                AlertMessageBody = ex.Content;
                ShowAlertMessages(true);
            }
            catch (Exception ex)
            {
                // Unexpected errors are reported to App Center and shown with an empty body;
                // suggestions already loaded are kept.
                Crashes.TrackError(ex);
                AlertMessageHeader = "Internal Server Error";
                AlertMessageBody = string.Empty;
                MedicinesCount = "Error";
                IconLabel = "fas-exclamation-triangle";
                ShowAlertMessages(true);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void ShowAlertMessages(bool show)
        {
            // Header and alert are shown or hidden together.
            IsAlertMessageVisible = show;
            IsHeaderVisible = IsAlertMessageVisible;
        }

        private void InitializeAndClearSuggestionsList()
        {
            Suggestions.Clear();
            _nextPage = 1;
            _pageCount = 0;
        }

        private bool CheckIfTotalPagesReached()
        {
            // With PageCount 3, fetching pages 1, 2 and 3 moves _nextPage to 4, and 4 > 3 ends
            // paging.
            return _nextPage > _pageCount;
        }

        private async void ExecuteItemSelectedCommand(string medicineName)
        {
            // A blank name shows a dialog and stays on this page.
            if (string.IsNullOrWhiteSpace(medicineName))
            {
                await PageDialogService.DisplayAlertAsync("Alert",
                                                          "Could not select the item",
                                                          "OK");

                return;
            }

            var navigationParams = new NavigationParameters
                {
                    { "MedicineName", medicineName.Trim() },
                    { "LoadingType", LoadingType.PrescriptionSettingsPage }
                };

            await NavigationService.NavigateAsync("LoadingPage", navigationParams);
        }

        /// <summary>
        /// Returns without a request once the last reported page has been fetched; otherwise
        /// fetches _nextPage for the current search text and appends it.
        /// </summary>
        public async Task LoadMoreSuggestions()
        {
            if (CheckIfTotalPagesReached())
            {
                return;
            }

            await GetSuggestions();
        }
    }
}
