/*
 * A settings screen lets the user toggle online mode and push customer notes and new customers
 * that were stored offline to the backoffice. The constructor pulls the synchronization, customer,
 * real-time data and settings services from the MvvmCross IoC container and keeps the shared
 * ConnectionSettings object. RefreshData recomputes the counts, labels and flags on resume and
 * again after each send, so the screen always reflects what is still queued. Navigation methods
 * open the load-from-server and offline-new-customers screens.
 */
using System;
using System.Threading.Tasks;
using MvvmCross;
using Ixrono.App4Sales.Client.Core.Exceptions;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Settings;
using Ixrono.App4Sales.Client.Core.Utils;
using Ixrono.MvvmcrossEx.Core.Extensions;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class ConnectionSettingsViewModel : ViewModelSettingsBase
    {
        private ICustomerService _customerService;
        private IRealTimeDataService _realTimeDataService;
        /// <summary>
        /// The same ConnectionSettings instance the settings service exposes; OnlineMode reads and
        /// writes it directly instead of keeping a local copy.
        /// </summary>
        private ConnectionSettings _settings;


        public ConnectionSettingsViewModel()
        {
            SynchronizationService = Mvx.IoCProvider.Resolve<ISynchronizationService>();
            _customerService = Mvx.IoCProvider.Resolve<ICustomerService>();
            _realTimeDataService = Mvx.IoCProvider.Resolve<IRealTimeDataService>();
            var settingService = Mvx.IoCProvider.Resolve<ISettingsService>();
            _settings = settingService.ConnectionSettings;
        }

        public ISynchronizationService SynchronizationService { get; }


        private string _sendOfflineCustomerNotesLabel;

        public string SendOfflineCustomerNotesLabel
        {
            get => _sendOfflineCustomerNotesLabel;
            set => SetProperty(() => SendOfflineCustomerNotesLabel, ref _sendOfflineCustomerNotesLabel, value);
        }

        private bool _hasOfflineCustomerNotes;

        /// <summary>
        /// Set only by RefreshData, true when at least one offline note is queued, so the screen
        /// can tell whether there is anything to send.
        /// </summary>
        public bool HasOfflineCustomerNotes
        {
            get => _hasOfflineCustomerNotes;
            set => SetProperty(() => HasOfflineCustomerNotes, ref _hasOfflineCustomerNotes, value);
        }

        private string _sendOfflineNewCustomersLabel;

        public string SendOfflineNewCustomersLabel
        {
            get => _sendOfflineNewCustomersLabel;
            set => SetProperty(() => SendOfflineNewCustomersLabel, ref _sendOfflineNewCustomersLabel, value);
        }

        private string _showOfflineNewCustomersLabel;

        public string ShowOfflineNewCustomersLabel
        {
            get => _showOfflineNewCustomersLabel;
            set => SetProperty(() => ShowOfflineNewCustomersLabel, ref _showOfflineNewCustomersLabel, value);
        }

        private bool _hasOfflineNewCustomers;

        public bool HasOfflineNewCustomers
        {
            get => _hasOfflineNewCustomers;
            set => SetProperty(() => HasOfflineNewCustomers, ref _hasOfflineNewCustomers, value);
        }

        /// <summary>
        /// The setter has no equality check, so assigning the current value still raises the change
        /// and calls SaveChanges to persist the settings.
        /// </summary>
        public bool OnlineMode
        {
            get => _settings.OnlineMode;
            set
            {
                _settings.OnlineMode = value;
                RaisePropertyChanged(() => OnlineMode);
                SaveChanges(_settings);
            }
        }


        /// <summary>
        /// Recounts whenever the screen comes back, for example after returning from the
        /// offline-new-customers or load-from-server screens.
        /// </summary>
        public override async Task OnResume()
        {
            RefreshData();
        }

        public async Task LoadDataFromServer()
        {
            await this.ShowViewModel<LoadDataFromServerViewModel>();
        }

        /// <summary>
        /// Each note is sent on its own, so one failing note does not stop the rest. An
        /// OfflineModeException shows one message and breaks the loop, and the remaining notes are
        /// not attempted. Any other exception shows the note subject with the error and moves on to
        /// the next note.
        /// </summary>
        public async Task SendOfflineCustomerNotes()
        {
            using (ShowLoadingDialog())
            {
                var customerNotes = await _customerService.GetOfflineCustomerNotesAsync();
                foreach (var customerNote in customerNotes)
                {
                    try
                    {
                        var result = await _realTimeDataService.SendCustomerNote(customerNote);
                        // The local note is deleted only when the send returns a result; a null
                        // result leaves it queued for a later attempt.
                        if (result is not null)
                        {
                            await _customerService.DeleteCustomerNoteAsync(customerNote.InternalNoteId.Value);
                        }
                    }
                    catch (OfflineModeException)
                    {
                        ShowError("OfflineModeEnabled".Translate());
                        break;
                    }
                    catch (Exception e)
                    {
                        ShowError($"{customerNote.Subject} - {e.Message}");
                    }
                }
            }

            // Runs after the loading dialog is disposed, so the labels show how many notes are
            // still left after the deletions.
            RefreshData();
        }

        public async Task SendOfflineNewCustomers()
        {
            using (ShowLoadingDialog())
            {
                // Sending is delegated to NewCustomerHandler with both services, and ShowError is
                // passed as the callback for its error messages.
                await NewCustomerHandler.SendOfflineCustomersToBackoffice(_customerService, _realTimeDataService,
                    message => { ShowError(message); });
            }

            RefreshData();
        }

        public async Task ShowOfflineNewCustomers()
        {
            await this.ShowViewModel<OfflineNewCustomersViewModel>();
        }

        /// <summary>
        /// Example: with 3 queued notes and 0 new customers, the notes label is "SendToBackoffice"
        /// translated with 3 and HasOfflineCustomerNotes is true, while HasOfflineNewCustomers is
        /// false. Both new-customer labels use the same count.
        /// </summary>
        private void RefreshData()
        {
            var amountOfOfflineCustomerNotes = _customerService.GetOfflineCustomerNotesCount();
            SendOfflineCustomerNotesLabel = "SendToBackoffice".Translate(amountOfOfflineCustomerNotes);
            HasOfflineCustomerNotes = amountOfOfflineCustomerNotes > 0;

            var amountOfNewOfflineCustomers = _customerService.GetOfflineNewCustomersCount();
            ShowOfflineNewCustomersLabel = "ShowNumberOf".Translate(amountOfNewOfflineCustomers);
            SendOfflineNewCustomersLabel = "SendToBackoffice".Translate(amountOfNewOfflineCustomers);
            HasOfflineNewCustomers = amountOfNewOfflineCustomers > 0;
        }
    }
}
