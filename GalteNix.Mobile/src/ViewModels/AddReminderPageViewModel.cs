/*
 * Backs a form that creates, edits or deletes a medicine reminder made of a name, an hour and a
 * minute. When the page is opened with a Reminder under "ReminderDetail", the form is filled and
 * the reminder's id is kept, which turns a save into an update and shows the delete option. Saving
 * validates the time, stores the reminder through the repository, schedules its notification
 * through the reminder service, goes back and then shows a toast naming the action. Failures after
 * validation are only reported to App Center crash tracking.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using GalteNix.Mobile.Enums;
using GalteNix.Mobile.Models.Reminders;
using GalteNix.Mobile.Repository.Reminders;
using GalteNix.Mobile.Services.Message;
using GalteNix.Mobile.Services.Reminder;
using Action = GalteNix.Mobile.ViewModels.Enums.Action;

namespace GalteNix.Mobile.ViewModels
{
    public class AddReminderPageViewModel : ViewModelBase
    {
        private readonly IReminderRepository _reminderRepository;
        private readonly IMessage _message;
        private readonly IReminderService _reminderService;

        /// <summary>
        /// Stays zero until OnNavigatingTo loads an existing reminder; a positive value marks edit
        /// mode for save and is the id that delete removes and cancels.
        /// </summary>
        private int _id;
        /// <summary>
        /// Keeps the enum's default value for a new reminder; save sets Update when _id is
        /// positive, delete sets Delete, and SendSuccessfullyMessage reads it to word the toast.
        /// </summary>
        private Action _action;

        private string _name;
        private string _hour;
        private string _minute;
        private bool _deleteIsVisible;

        public AddReminderPageViewModel(INavigationService navigationService,
            IPageDialogService pageDialogService,
            IReminderRepository reminderRepository,
            IMessage message, 
            IReminderService reminderService) : base(navigationService, pageDialogService)
        {
            SaveReminderCommand = new DelegateCommand(ExecuteSaveReminderAsync, CanExecuteSaveReminderCommand);
            CancelReminderCommand = new DelegateCommand(ExecuteCancelReminderAsync);
            RemoveCommand = new DelegateCommand(ExecuteRemoveReminderAsync);

            _reminderRepository = reminderRepository;
            _message = message;
            _reminderService = reminderService;
            DeleteIsVisible = false;
        }

        public string Name
        {
            get => _name;
            set
            {
                SetProperty(ref _name, value);
                // Name, Hour and Minute each re-evaluate the save command, so the button enables
                // as soon as the form becomes complete.
                SaveReminderCommand.RaiseCanExecuteChanged();
            }
        }

        public string Hour
        {
            get => _hour;
            set
            {
                SetProperty(ref _hour, value);
                SaveReminderCommand.RaiseCanExecuteChanged();
            }
        }

        public string Minute
        {
            get => _minute;
            set
            {
                SetProperty(ref _minute, value);
                SaveReminderCommand.RaiseCanExecuteChanged();
            }
        }

        public bool DeleteIsVisible
        {
            get => _deleteIsVisible;
            set => SetProperty(ref _deleteIsVisible, value);
        }

        public DelegateCommand SaveReminderCommand { get; }
        public DelegateCommand CancelReminderCommand { get; }
        public DelegateCommand RemoveCommand { get; }

        /// <summary>
        /// Needs a non-blank name and at least one of hour or minute; the blank one is later filled
        /// with "0", e.g. hour "8" with an empty minute saves 8:00.
        /// </summary>
        private bool CanExecuteSaveReminderCommand()
        {
            return !string.IsNullOrWhiteSpace(Name) && (!string.IsNullOrWhiteSpace(Hour) || !string.IsNullOrWhiteSpace(Minute));
        }
        private async void ExecuteSaveReminderAsync()
        {
            try
            {
                if (!IsTimeValid())
                {
                    var message = string.Empty;
                    // Joins every validation message, each followed by a newline, into one alert
                    // body.
                    Errors.ToList().ForEach(v => 
                    {
                        message += $"{v} {Environment.NewLine}";
                    } );

                    await PageDialogService.DisplayAlertAsync("Warning", message, "OK");
                    return;
                }

                // The checks above let only whole numbers through, so Convert.ToInt32 succeeds.
                var reminder = new Reminder(Name, Convert.ToInt32(Hour), Convert.ToInt32(Minute));

                // A loaded reminder carries its existing id into SaveItemAsync, so the stored item
                // is replaced rather than added.
                if (_id > 0)
                {
                    reminder.Id = _id;
                    _action = Action.Update;
                }
                
                // The order is store, schedule, go back, then toast, so the toast appears once
                // navigation has finished.
                await _reminderRepository.SaveItemAsync(reminder);
                await SetReminderAsync(reminder);
                await NavigationService.GoBackAsync();
                SendSuccessfullyMessage();
            }
            catch (Exception ex)
            {
                // The user sees no message here; if the failure happens before GoBackAsync the
                // page stays open.
                Crashes.TrackError(ex);
            }
        }
        private void SendSuccessfullyMessage()
        {
            var messageAction = string.Empty;

            switch (_action)
            {
                case Action.Insert:
                    messageAction = "created";
                    break;
                case Action.Update:
                    messageAction = "updated";
                    break;
                case Action.Delete:
                    messageAction = "deleted";
                    break;
            }

            _message.LongAlert($"Reminder successfully {messageAction}");
        }
        /// <summary>
        /// Schedules on a thread-pool thread with a fixed title and a body built from the current
        /// Name.
        /// </summary>
        private async Task SetReminderAsync(Reminder reminder)
        {
            await Task.Run(() =>
            {
                 _reminderService.AddReminder("Medicine Time", $"It's time to take the medicine: {Name}", reminder);
            });
        }
        /// <summary>
        /// Cancels the notification for the loaded id off the UI thread; for a new reminder _id is
        /// still zero.
        /// </summary>
        private async Task RemoveReminderAsync()
        {
            await Task.Run(() =>
            {
                _reminderService.CancelReminder(_id);
            });
        }
        private async void ExecuteCancelReminderAsync()
        {
            await NavigationService.GoBackAsync(useModalNavigation: true);
        }
        /// <summary>
        /// Deletes the stored reminder, then cancels its notification, then closes the modal page;
        /// a failure at any step is logged and skips the steps after it.
        /// </summary>
        private async void ExecuteRemoveReminderAsync()
        {
            try
            {
                _action = Action.Delete;
                await _reminderRepository.DeleteItemAsync(_id);
                await RemoveReminderAsync();
                await NavigationService.GoBackAsync(useModalNavigation: true);
                SendSuccessfullyMessage();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Only a Reminder under "ReminderDetail" switches to edit mode; anything else leaves the
        /// empty create form. Setting the values through the properties also refreshes the save
        /// command.
        /// </summary>
        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            if (!parameters.ContainsKey("ReminderDetail"))
                return;

            if(!(parameters["ReminderDetail"] is Reminder reminder))
                return;

            Name = reminder.Description;
            Hour = reminder.Hour.ToString();
            Minute = reminder.Minute.ToString();
            _id = reminder.Id;
            DeleteIsVisible = true;
        }
        /// <summary>
        /// Clears earlier messages and fills blank fields first; the non-short-circuit &amp; runs
        /// both checks, so hour "25" with minute "x" yields two messages.
        /// </summary>
        private bool IsTimeValid()
        {
            Errors.Clear();
            AdjustTimeValue();

            return IsHourValid() & IsMinutesValid();
        }
        private bool IsHourValid()
        {
            // Accepts whole numbers 0 through 24 inclusive; "24" passes, while "-1" or "7.5" fail.
            var isHourValid = int.TryParse(Hour, out var hour) && hour >= 0 && !(hour > 24);
            if (!isHourValid)
                Errors.Add("The hour must be between 0 and 24");
            return isHourValid;
        }
        private bool IsMinutesValid()
        {
            // Accepts whole numbers 0 through 60 inclusive, e.g. "60" passes and "61" fails.
            var isMinutesValid = int.TryParse(Minute, out var minute) && minute >= 0 && !(minute > 60);
            if (!isMinutesValid)
                Errors.Add("The minutes must be between 0 and 60");
            return isMinutesValid;
        }
        /// <summary>
        /// Writes "0" back through the properties, so the form shows the filled value as well.
        /// </summary>
        private void AdjustTimeValue()
        {
            Hour = string.IsNullOrWhiteSpace(Hour) ? "0" : Hour;
            Minute = string.IsNullOrWhiteSpace(Minute) ? "0" : Minute;
        }
    }
}
