/*
 * Drives a cascade of pickers that narrows a drug pricing result to one choice of name, dosage
 * form, quantity and package size, then opens a loading page to fetch prices for that choice. The
 * result arrives through navigation parameters and is loaded into the lists when the page first
 * appears. Setting each picker index fills the next picker's list and resets that picker's index
 * to zero, so name feeds dosage, dosage feeds quantity, and quantity feeds package size. Every
 * step writes its pick into one shared DrugDetail, which the find-prices command checks and sends
 * on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmHelpers;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using GalteNix.Mobile.Enums;
using GalteNix.Mobile.Models.PharmacyPricing.Drugs;
using GalteNix.Mobile.Models.PharmacyPricing.Response.DrugDetails;
using GalteNix.Mobile.Services.DrugPricing;
using DrugDetailsResult = GalteNix.Mobile.Models.PharmacyPricing.Response.DrugDetails.DrugDetailsResult;
using Microsoft.AppCenter.Crashes;

namespace GalteNix.Mobile.ViewModels
{
	public class PrescriptionSettingsPageViewModel : ViewModelBase
	{
		private readonly IDrugPricingService _drugPricingService;
		/// <summary>
		/// Holds the details in the same order as DrugNames, so SelectedNameIndex indexes both
		/// lists. It stays empty until the page first appears.
		/// </summary>
		private readonly List<Detail> _drugDetails;
		/// <summary>
		/// This is the one object that every filter step writes into and that is sent to the
		/// loading page as "DrugInformations". The reference never changes; only its members do.
		/// </summary>
		private readonly DrugDetail _selectedDrugDetail;

		private DrugDetailsResult _drugDetailsResult;
		private string _selectedNameValue;
		private int _selectedNameIndex = default;
		private string _selectedDosageValue;
		private int _selectedDosageIndex = default;
		private Quantity _selectedQuantityValue;
		private int _selectedQuantityIndex = default;
		private Packagequantity _selectedPackageValue;
		private int _selectedPackageIndex = default;
		private bool _isPackageQuantityVisible;
		private bool _isManualPackageQuantityVisible;
		private decimal _manualPackageQuantity;

		public PrescriptionSettingsPageViewModel(INavigationService navigationService,
												 IPageDialogService pageDialogService,
												 IDrugPricingService drugPricingService) : base(navigationService, pageDialogService)
		{
			_drugPricingService = drugPricingService;
			_drugDetails = new List<Detail>();
			DosageForms = new ObservableRangeCollection<string>();
			DrugNames = new ObservableRangeCollection<string>();
			Quantities = new ObservableRangeCollection<Quantity>();
			PackageQuantities = new ObservableRangeCollection<Packagequantity>();
			_selectedDrugDetail = new DrugDetail();

			OnApperingCommand = new DelegateCommand(OnAppering);
			FindBestPricesCommand = new DelegateCommand(ExecuteFindBestPricesCommandAsync);
			HidePackageQuantityDropDownCommand = new DelegateCommand(ExecuteHidePackageQuantityDropDown);
			ShowPackageQuantityDropDownCommand = new DelegateCommand(ExecuteShowPackageQuantityDropDown);
		}

		#region Public Properties
		public DelegateCommand OnApperingCommand { get; }
		public DelegateCommand FindBestPricesCommand { get; }
		public DelegateCommand HidePackageQuantityDropDownCommand { get; }
		public DelegateCommand ShowPackageQuantityDropDownCommand { get; }
		public ObservableRangeCollection<string> DosageForms { get; set; }
		public ObservableRangeCollection<string> DrugNames { get; set; }
		public ObservableRangeCollection<Quantity> Quantities { get; set; }
		public ObservableRangeCollection<Packagequantity> PackageQuantities { get; set; }		

		public string SelectedNameValue
		{
			get => _selectedNameValue;
			set => SetProperty(ref _selectedNameValue, value);
		}
		
		public int SelectedNameIndex
		{
			get => _selectedNameIndex;
			set
			{
				// A negative index, such as a picker with no selection, is ignored so the current
				// picks stay. The rest runs even when the index is unchanged, because the result
				// of SetProperty is not checked.
				if (value < 0) return;
				SetProperty(ref _selectedNameIndex, value);
				SelectedNameValue = DrugNames[_selectedNameIndex];
				// Rebuilds the current pick as trimmed "Name (Type)". When it equals the chosen
				// entry, the same drug was picked again and the lower pickers keep their state.
				if ($"{_selectedDrugDetail.Name?.Trim()} ({_selectedDrugDetail.Type?.Trim()})" == SelectedNameValue) return;
				_selectedDrugDetail.Name = _drugDetails[_selectedNameIndex].Name;
				_selectedDrugDetail.Type = _drugDetails[_selectedNameIndex].Type;
				var filteredDrugDetails = _drugDetails.Where(d => d.Name == _selectedDrugDetail.Name && d.Type == _selectedDrugDetail.Type);
				if (!filteredDrugDetails.Any()) return;
				FormatDosageForms(filteredDrugDetails);
				// Each ReplaceRange replaces the whole list, so when several details share the
				// name and type, only the last one's quantities and package sizes remain until the
				// dosage step below replaces them.
				filteredDrugDetails.ToList().ForEach(d => Quantities.ReplaceRange(d.Quantities));
				filteredDrugDetails.ToList().ForEach(d => PackageQuantities.ReplaceRange(d.PackageQuantities));
				// Starts the cascade: dosage index 0 picks the first form, which sets quantity
				// index 0, which in turn sets package index 0.
				SelectedDosageIndex = 0;
			}
		}

		public string SelectedDosageValue
		{
			get => _selectedDosageValue;
			set => SetProperty(ref _selectedDosageValue, value);
		}

		public int SelectedDosageIndex
		{
			get => _selectedDosageIndex;
			set
			{
				if (value < 0) return;
				SetProperty(ref _selectedDosageIndex, value);
				FilterDosageForm();
			}
		}

		public Quantity SelectedQuantityValue
		{
			get => _selectedQuantityValue;
			set => SetProperty(ref _selectedQuantityValue, value);
		}

		public int SelectedQuantityIndex
		{
			get => _selectedQuantityIndex;
			set
			{
				if (value < 0) return;
				SetProperty(ref _selectedQuantityIndex, value);
				FilterDosageQuantity();
			}
		}

		public Packagequantity SelectedPackageValue
		{
			get => _selectedPackageValue;
			set => SetProperty(ref _selectedPackageValue, value);
		}

		public int SelectedPackageIndex
		{
			get => _selectedPackageIndex;
			set
			{
				if (value < 0) return;
				SetProperty(ref _selectedPackageIndex, value);
				FilterPackageQuantity();
			}
		}

		public bool IsPackageQuantityVisible
		{
			get => _isPackageQuantityVisible;
			set => SetProperty(ref _isPackageQuantityVisible, value);
		}

		public bool IsManualPackageQuantityVisible
		{
			get => _isManualPackageQuantityVisible;
			set => SetProperty(ref _isManualPackageQuantityVisible, value);
		}

		public decimal ManualPackageQuantity
		{
			get => _manualPackageQuantity;
			set => SetProperty(ref _manualPackageQuantity, value);
		}


		#endregion

		public override void OnNavigatingTo(INavigationParameters parameters)
		{
			// The title and result are stored only when both parameters are present with the
			// expected types. Otherwise both keep their earlier values.
			if (!parameters.ContainsKey("MedicineName")) return;
			if (!(parameters["MedicineName"] is string title)) return;
			if (!parameters.ContainsKey("DrugDetails")) return;
			if (!(parameters["DrugDetails"] is DrugDetailsResult drugDetailsResult)) return;
			Title = title;
			_drugDetailsResult = drugDetailsResult;
		}

		private void OnAppering()
		{
			// Returns when the lists are already filled, so coming back to this page keeps the
			// user's picks.
			if (_drugDetails.Any()) return;
			if (_drugDetailsResult.Details.Any())
			{
				_drugDetails.AddRange(_drugDetailsResult.Details);
				_drugDetails.ForEach(x => DrugNames.Add(x.NameWithType));
				SelectedNameIndex = 0;
			}
			IsPackageQuantityVisible = true;
		}

		private async void ExecuteFindBestPricesCommandAsync()
		{
			if (!await IsQuantityFilled()) return;
			// A positive manual entry overwrites the package value in the shared detail.
			// ExecuteShowPackageQuantityDropDown puts the dropdown value back by resetting the
			// package index.
			if (IsManualPackageQuantityVisible && ManualPackageQuantity > 0)
				_selectedDrugDetail.PackageQuantity.Value = ManualPackageQuantity;

			NavigationParameters parameters = new NavigationParameters
			{
				{ "DrugInformations", _selectedDrugDetail },
				{ "LoadingType", LoadingType.PricePage }
			};
			await NavigationService.NavigateAsync($"LoadingPage", parameters);
		}

		private void ExecuteHidePackageQuantityDropDown()
		{
			IsPackageQuantityVisible = false;
			IsManualPackageQuantityVisible = true;
		}

		private void ExecuteShowPackageQuantityDropDown()
		{
			IsPackageQuantityVisible = true;
			IsManualPackageQuantityVisible = false;
			// Re-running FilterPackageQuantity through index 0 writes a dropdown value back into
			// the detail in place of any manual entry.
			SelectedPackageIndex = 0;
		}

		private void FilterDosageForm()
		{
			try
			{
				SelectedDosageValue = DosageForms[SelectedDosageIndex];

				_selectedDrugDetail.DosageForm.Value = SelectedDosageValue;

				// Quantities come from the detail at the name index and are kept only where their
				// dosage form name matches the chosen form.
				var filteredQuantities = _drugDetails[SelectedNameIndex].Quantities
					.Where(q => q.DosageFormName == SelectedDosageValue);

				Quantities.ReplaceRange(filteredQuantities);
				SelectedQuantityIndex = 0;
			}
			catch (Exception ex)
			{
				// Errors, such as an index past the end of a list, are reported to App Center and
				// swallowed, leaving in place the picks set before the failure.
				Crashes.TrackError(ex);
			}
		}

		private void FilterDosageQuantity()
		{
			try
			{
				// A dosage form with no quantities clears the quantity, so none from another form is sent on.
				SelectedQuantityValue = Quantities.ElementAtOrDefault(SelectedQuantityIndex) ?? new Quantity();
				_selectedDrugDetail.Quantity.ClaimId = SelectedQuantityValue.ClaimId;
				_selectedDrugDetail.Quantity.Value = SelectedQuantityValue.Value;

				// A package size belongs to the chosen quantity when its ClaimId matches the
				// quantity's ClaimId.
				var filteredPackageQuantity = _drugDetails[SelectedNameIndex].PackageQuantities
					.Where(p => p.ClaimId == _selectedDrugDetail.Quantity.ClaimId);
				
				PackageQuantities.ReplaceRange(filteredPackageQuantity);
				SelectedPackageIndex = 0;
			}
			catch (Exception ex)
			{
				Crashes.TrackError(ex);
			}
		}

		private void FilterPackageQuantity()
		{
			try
			{
				// Falls back to every package size of the selected detail when the filtered list
				// is empty but the dosage form has quantities; else no package size is chosen.
				var packageQuantities = PackageQuantities.Any() || !Quantities.Any() ?
					PackageQuantities.ToList() :
					_drugDetails[SelectedNameIndex].PackageQuantities.ToList();

				SelectedPackageValue = packageQuantities.ElementAtOrDefault(SelectedPackageIndex) ?? new Packagequantity();

				_selectedDrugDetail.PackageQuantity.ClaimId = SelectedPackageValue.ClaimId;
				_selectedDrugDetail.PackageQuantity.Value = SelectedPackageValue.Value;				
			}
			catch (Exception ex)
			{
				Crashes.TrackError(ex);
			}
		}

		private void FormatDosageForms(IEnumerable<Detail> filteredDrugDetails)
		{
			try
			{
				DosageForms.Clear();
				// Each matching detail adds its own distinct dosage form values, so a form shared
				// by two details appears twice, because Distinct applies per detail.
				filteredDrugDetails.ToList()
					.ForEach(x => DosageForms.AddRange(x.DosageForms.Select(d => d.Value).Distinct()));
			}
			catch (Exception ex)
			{
				Crashes.TrackError(ex);
			}
		}

		private async Task<bool> IsQuantityFilled()
		{
			// In dropdown mode, a package value of 0, as when no package size was found, blocks
			// the search with an alert.
			if (IsPackageQuantityVisible && _selectedDrugDetail.PackageQuantity.Value == 0)
			{
				await PageDialogService.DisplayAlertAsync("Alert", "In order to proceed, please select the Quantity or enter manually", "Ok");
				return false;
			}
			// In manual mode, only an entry of exactly 0 is refused here.
			if (IsManualPackageQuantityVisible && ManualPackageQuantity == 0)
			{
				await PageDialogService.DisplayAlertAsync("Alert", "In order to proceed, please enter the Quantity value", "Ok");
				return false;
			}
			return true;
		}
	}
}
