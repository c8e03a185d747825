/*
 * Collects a customer note from a form and stores it. The constructor loads the note types and
 * preselects the default one, Prepare receives the customer, and Save builds the note, saves it
 * offline, attaches it to the customer and, in online mode, sends it right away. A successful send
 * deletes the offline copy and takes the returned number as the note id. A failed send leaves the
 * offline copy in place and keeps the view open. Create reads the bound fields and Customer, so
 * Prepare must have run before Save.
 */
using System;
using System.Threading.Tasks;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Exceptions;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Extensions;
using System.Collections.Generic;
using System.Linq;
using Guid = System.Guid;
using MvvmCross.Commands;
using Ixrono.App4Sales.Client.Core.Settings;
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Models;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class AddCustomerNoteViewModel : A4SViewModelBase<Customer>
    {
        private ICustomerService _customerService;
        private IRealTimeDataService _realTimeDataService;
        private ConnectionSettings _settings;

        public AddCustomerNoteViewModel(
            ICustomerService customerService,
            ISettingsService settingsService,
            IRealTimeDataService realTimeDataService)
        {
            _customerService = customerService;
            _realTimeDataService = realTimeDataService;
            _settings = settingsService.ConnectionSettings;
            Types = customerService.GetCustomerNoteTypes();
            // Types may be null, and then no type is preselected; if several entries are marked
            // Default, the first one wins.
            SelectedType = Types?.FirstOrDefault(x => x.Default);
        }

        public Customer Customer { get; private set; }

        private List<CustomerNoteType> _types;
        public List<CustomerNoteType> Types
        {
            get { return _types; }
            set { SetProperty(ref _types, value); }
        }

        private CustomerNoteType _selectedType;
        public CustomerNoteType SelectedType
        {
            get { return _selectedType; }
            set { SetProperty(ref _selectedType, value); }
        }

        private string _subject;
        public string Subject
        {
            get { return _subject; }
            set { SetProperty(ref _subject, value); }
        }

        private string _message;
        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        /// <summary>
        /// Stays null until the first Create and then holds the same id for every later save from
        /// this view.
        /// </summary>
        private Guid? _internalNoteId;

        /// <summary>
        /// Set when the view model is built, so a form left open shows its opening time unless the
        /// user changes it.
        /// </summary>
        private DateTime _date = DateTime.Now;
        public DateTime Date
        {
            get { return _date; }
            set { SetProperty(ref _date, value); }
        }

        public override void Prepare(Customer parameter)
        {
            Customer = parameter;
        }

        public void Cancel()
        {
            NavigationService.Close(this);
        }

        public async Task Save()
        {
            // The loading dialog is disposed on every exit, including the early returns and the
            // catch blocks.
            using (ShowLoadingDialog())
            {
                try
                {
                    var customerNote = Create();

                    // A false result means the offline store did not take the note, so nothing
                    // else is attempted and an error is shown.
                    if (await _customerService.SaveCustomerNoteOfflineAsync(customerNote))
                    {

                        await _customerService.AddNoteToCustomerAsync(Customer, customerNote);

                        int? response = null;
                        if (_settings.OnlineMode)
                        {
                            try
                            {
                                response = await _realTimeDataService.SendCustomerNote(customerNote);
                                // A null response means the note was not accepted; the offline
                                // copy stays so it can be sent later, and the view stays open.
                                if (response == null)
                                {
                                    ShowError("CustomerNoteNotSend".Translate());
                                    return;
                                }
                            }
                            catch (Ixrono.MvvmcrossEx.Core.Exceptions.RestException wex)
                            {
                                ShowError(wex.GetErrorMessage());
                                return;
                            }

                            // Only reached after a successful send. The offline copy is removed by
                            // its internal id, which Create always sets, and the server's number
                            // becomes the note id.
                            await _customerService.DeleteCustomerNoteAsync(customerNote.InternalNoteId.Value);
                            customerNote.Id = response.Value;
                        }
                        // In offline mode this runs right after the offline save, so the note then
                        // exists only locally.
                        await NavigationService.Close(this);
                    }
                    else
                    {
                        ShowError("CustomerNoteNotSave".Translate());
                    }
                }
                catch (OfflineModeException)
                {
                    // An OfflineModeException from any of the service calls above ends up here.
                    ShowError("OfflineModeEnabled".Translate());
                }
                catch (Exception e)
                {
                    ShowError(e.Message);
                }
            }
        }

        private CustomerNote Create()
        {
            return new CustomerNote
            {
                Date = Date,
                Message = Message,
                Subject = Subject,
                NoteType = new CustomerNoteTypeBase
                {
                    Key = SelectedType?.Key,
                    ValueToBackoffice = SelectedType?.ValueToBackoffice
                },
                SalesRep = StorageService.Current.Username,
                LastUpdated = DateTime.Now,
                CustomerGuid = Customer.CustomerGuid,
                // A retry keeps the id of the first try, so its offline copy is overwritten.
                InternalNoteId = _internalNoteId ??= Guid.NewGuid()
            };
        }
    }
}
