/*
 * Lists stored reminders and lets the user add, open, or switch them on and off. The list is
 * reloaded from the reminder repository each time the appearing command runs, and both adding and
 * tapping open the same reminder page modally, a tap passing the reminder to edit. Toggling a
 * reminder's switch saves it and then schedules or cancels its notification through the reminder
 * service.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using GalteNix.Mobile.Models.Reminders;
using GalteNix.Mobile.Repository.Reminders;
using GalteNix.Mobile.Services.Reminder;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace GalteNix.Mobile.ViewModels
{
    public class RemindersPageViewModel : ViewModelBase
    {
        private readonly IReminderRepository _reminderRepository;
        private readonly IReminderService _reminderService;

        public RemindersPageViewModel(INavigationService navigationService, IReminderRepository reminderRepository, IPageDialogService pageDialogService, IReminderService reminderService) : base(navigationService, pageDialogService)
        {
            AddCommand = new DelegateCommand(AddCommandAsync);
            OnApperingCommand = new DelegateCommand(OnAppering);
            ItemTappedCommand = new DelegateCommand<Reminder>(ExecuteItemSelectedCommand);
            SwitchToggledCommand = new DelegateCommand<Reminder>(ExecuteSwitchToggledCommand);
            _reminderRepository = reminderRepository;
            _reminderService = reminderService;
            Reminders = new ObservableCollection<Reminder>();

        }

        public ObservableCollection<Reminder> Reminders { get; }

        public DelegateCommand AddCommand { get; }
        public DelegateCommand OnApperingCommand { get; }
        public DelegateCommand<Reminder> ItemTappedCommand { get; }
        public DelegateCommand<Reminder> SwitchToggledCommand { get; }

        private async void AddCommandAsync()
        {
            // Prism's trailing arguments open the page modally and animated; no parameters are
            // passed, so the page gets no reminder to edit.
            await NavigationService.NavigateAsync("AddReminderPage", null, true, true);
        }

        private async void OnAppering()
        {
            try
            {
                // Clearing before the load stops entries from doubling each time the page appears;
                // a failed load leaves the list empty and is only reported to App Center.
                Reminders.Clear();
                var reminders = await _reminderRepository.GetItemsAsync();

                foreach (var reminder in reminders)
                {
                    Reminders.Add(reminder);
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        private async void ExecuteItemSelectedCommand(Reminder reminder)
        {
            if (reminder == null)
            {
                await PageDialogService.DisplayAlertAsync("Alert",
                                                          "Could not select the item",
                                                          "OK");
                return;
            }

            var navigationParams = new NavigationParameters
                {
                { "ReminderDetail", reminder }
                };

            // Same page as AddCommand, told which reminder to edit through the ReminderDetail
            // parameter.
            await NavigationService.NavigateAsync("AddReminderPage", navigationParams, true, true);
        }

        /// <summary>
        /// Async void, so every failure is caught and reported to App Center rather than thrown to
        /// the caller.
        /// </summary>
        private async void ExecuteSwitchToggledCommand(Reminder reminder)
        {
            try
            {
                // A toggle with no reminder, or while the list is empty, returns before anything
                // is saved.
                if (reminder == null || Reminders == null || !Reminders.Any())
                {
                    return;
                }

                // CreatedTime is overwritten with the toggle time before the save.
                reminder.CreatedTime = DateTime.Now;

                await _reminderRepository.SaveItemAsync(reminder);

                // The Activated value just saved decides the branch: true schedules a notification
                // whose body names the reminder's description, false cancels by Id. Both calls run
                // on a thread-pool task and are awaited.
                if (reminder.Activated)
                {
                    await Task.Run(() => //Run co-routine to not block the UI
                    {
                        _reminderService.AddReminder("Medicine Time",
                                                    $"It's time to take the medicine: {reminder.Description}",
                                                    reminder);
                    });
                }
                else
                {
                    await Task.Run(() => //Run co-routine to not block the UI
                    {
                        _reminderService.CancelReminder(reminder.Id);
                    });
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }
    }
}
