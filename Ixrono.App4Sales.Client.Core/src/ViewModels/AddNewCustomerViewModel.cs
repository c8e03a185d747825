/*
 * Drives the new-customer form, which also edits a customer passed to Prepare. Initialize loads
 * the form groups from the customer service, Groups lazily turns them into field view models, and
 * Save validates those fields, copies them into the customer through Create, stores it offline
 * and, in online mode, sends it and records the returned customer number. A business card photo
 * can prefill the form: TakePictureFromBusinessCard gets a picture, AnalyzeFile sends it for OCR,
 * a check view lets the user pick values, and SetValuesFromOcrSelection writes them into the group
 * definitions and rebuilds Groups. _editCustomer is shared by all these steps, and the first Save
 * of a new customer creates it.
 */
using System.Threading.Tasks;
using Ixrono.App4Sales.Client.Core.Interfaces;
using MvvmCross.Commands;
using System.Linq;
using System.Collections.Generic;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Core.Extensions;
using System;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Ixrono.Plugin.Ocr.Shared;
using Ixrono.App4Sales.Client.Models.Enums;
using Ixrono.App4Sales.Client.Core.Exceptions;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class AddNewCustomerViewModel : A4SViewModelBase<Customer>
    {
        private Customer _editCustomer;
        /// <summary>
        /// True only when Prepare got a customer. A new customer keeps this false even after Create
        /// has filled _editCustomer, which lets OnBackPressed and Save tell the two cases apart.
        /// </summary>
        private bool _isEditMode;

        private IEnumerable<NewCustomerGroup> _visibleGroups;
        
        private static Logger Log = new Logger(typeof(AddNewCustomerViewModel));
        private bool _allFieldsVisible;

        #region fields
        private ICustomerService _customerService;
        public AddNewCustomerViewModel(
            ICustomerService customerService
            )
        {
            _customerService = customerService;
            // The camera button follows online mode because the OCR analysis is a call to the
            // real-time data service.
            CameraButtonEnabled = SettingsService.ConnectionSettings.OnlineMode;
        }

        private List<NewCustomerGroup> _newCustomerGroups;

        private List<NewCustomerGroupViewModel> _groups;
        public List<NewCustomerGroupViewModel> Groups
        {
            get
            {
                // Built on first read and cached; clearing _groups and raising the change makes
                // the next read rebuild it from _visibleGroups.
                if (_groups == null)
                    _groups = _visibleGroups?.ConvertAll(x => x.ToViewModel(_editCustomer, _allFieldsVisible));
                return _groups;
            }
            set
            {
                SetProperty(ref _groups, value);
            }
        }
        #endregion
        public override void Prepare(Customer parameter)
        {
            _isEditMode = parameter != null;
            _editCustomer = parameter;
        }

        public override void Prepare()
        {
            base.Prepare();
        }

        public override async Task Initialize()
        {
            _visibleGroups = null;
            _groups = null;
            _newCustomerGroups = _customerService.GetNewCustomerGroups();
            // With exactly one group, that group is shown as it is; otherwise any group named
            // [~AvailableFields~] is left out, so three groups that include it show two.
            _visibleGroups = _newCustomerGroups.Count != 1 ? _newCustomerGroups.Where(x=> !x.DisplayName.IsEquals("[~AvailableFields~]")) : _newCustomerGroups;
            // _groups was cleared above, so this notification makes the view read Groups and build
            // fresh field view models.
            RaisePropertyChanged(() => Groups);
        }

        public override async Task<bool> OnBackPressed()
        {
            // The dialog answers through its callback, so the back press is reported as handled at
            // once and the view closes only if the user confirms.
            ShowConfirmDialog("ChangesAreLost".Translate(), null, async obj =>
            {
                if (obj)
                {
                    if(_editCustomer != null && !_isEditMode)
                    {
                        // On confirmed discard, a new customer whose send failed is deleted from the
                        // new customers store; an edited customer keeps its stored values.
                        await _customerService.DeleteNewCustomer(_editCustomer.CustomerGuid);
                    }
                    await NavigationService.Close(this);
                }
            });

            return true;
        }

        public async Task Save()
        {
            try
            {
                // A failed validation has already shown its message, so Save stops with nothing
                // stored.
                if (!Validate())
                    return;
                using (ShowLoadingDialog())
                {
                    // Create fills _editCustomer and returns it, so the calls below work on the
                    // same object.
                    var customer = Create();
                    // When the offline save returns false, the view stays open and no message is
                    // shown.
                    if (await _customerService.SaveNewCustomerOffline(_editCustomer))
                    {
                        if (SettingsService.ConnectionSettings.OnlineMode)
                        {
                            var number = await RealTimeDataService.SendNewCustomer(_editCustomer);
                            // A blank number means the send failed; the customer stays in the
                            // offline store and the view stays open for another try.
                            if (string.IsNullOrWhiteSpace(number))
                            {
                                ShowError("CustomerNotSend".Translate());
                                return;
                            }
                            await _customerService.AddNewCustomerToList(_editCustomer, number);
                        }

                        await NavigationService.Close(this);
                        // Only a newly created customer opens its details view after the form
                        // closes; an edit just closes.
                        if (!_isEditMode)
                            await this.ShowViewModel<CustomerDetailsViewModel, Customer>(_editCustomer);
                    }
                }
            }
            catch (Ixrono.MvvmcrossEx.Core.Exceptions.RestException wex)
            {
                ShowError(wex.GetErrorMessage());
            }
            catch (Exception ex)
            {
                // Logs the customer if Create got that far, otherwise the groups.
                Log.Error("Error while creating customer", ex, _editCustomer ?? Groups as object);
                ShowError("CouldNotSaveCustomer".Translate() + "\r\n" + "Technical information:" + "\r\n" + ex.Message);
            }
        }

        private bool Validate()
        {
            List<string> errorList = new List<string>();

            // Password and ConfirmPassword are compared only when both fields are in the same
            // group.
            foreach (NewCustomerGroupViewModel group in Groups)
            {
                foreach (var field in group.Fields)
                {
                    if (field.FieldDefinition.Mandatory && string.IsNullOrWhiteSpace(field.Value))
                    {
                        errorList.Add(field.Label);
                    }

                    // The match is checked from both fields, so a mismatch adds the message twice.
                    // Distinct below shows it once: Password abc with ConfirmPassword abd gives a
                    // single PasswordDoesNotMatch line.
                    if (field.FieldDefinition.UniqueName.IsEquals("ConfirmPassword"))
                    {
                        if (!string.IsNullOrWhiteSpace(field.Value))
                        {
                            var passWordView = group.Fields.FirstOrDefault(x => x.FieldDefinition.UniqueName.IsEquals("Password"));
                            if (passWordView != null && !passWordView.Value.IsEquals(field.Value))
                            {
                                errorList.Add("PasswordDoesNotMatch".Translate());
                            }
                        }
                    }

                    if (field.FieldDefinition.UniqueName.IsEquals("Password"))
                    {
                        if (!string.IsNullOrWhiteSpace(field.Value))
                        {
                            var passWordView = group.Fields.FirstOrDefault(x => x.FieldDefinition.UniqueName.IsEquals("ConfirmPassword"));
                            if (passWordView != null && !passWordView.Value.IsEquals(field.Value))
                            {
                                errorList.Add("PasswordDoesNotMatch".Translate());
                            }
                        }
                    }
                }
            }

            // An empty list means every mandatory field has a value and the passwords match.
            if (errorList.Count > 0)
            {
                ShowError(string.Join("\r\n", errorList.Distinct()));
                return false;
            }

            return true;
        }

        private Customer Create()
        {
            Address address1 = new Address
            {
                AddressType = AddressType.VIS,
                IsMainAddress = true,
            };

            Address address2 = new Address
            {
                AddressType = AddressType.DEL,
                IsMainAddress = true,
            };

            ContactPerson contactPerson = new ContactPerson
            {
                IsMainContactPerson = true,
            };

            // An existing customer keeps its own visit address, delivery address and main contact
            // person. Any that is missing gets a new one added to its list, so the field values
            // always land on an object the customer holds.
            if (_editCustomer != null)
            {
                if (_editCustomer.Visit != null) address1 = _editCustomer.Visit;
                else _editCustomer.Addresses.Add(address1);

                if (_editCustomer.Delivery != null) address2 = _editCustomer.Delivery;
                else _editCustomer.Addresses.Add(address2);

                if (_editCustomer.MainContactPerson != null) contactPerson = _editCustomer.MainContactPerson;
                else _editCustomer.ContactPersons.Add(contactPerson);


            }
            else
            {

                // A new customer gets Index -1 and holds the two fresh addresses and the contact
                // person. It is stored in _editCustomer, so a later Save fills this same object
                // again.
                _editCustomer = new Customer
                {
                    Index = -1,
                    Addresses = new List<Address> { address1, address2 },
                    ContactPersons = new List<ContactPerson> { contactPerson }
                };
            }

            foreach (NewCustomerGroupViewModel group in Groups)
            {
                foreach (var field in group.Fields)
                {
                    var definition = field.FieldDefinition;

                    // The entity type picks the target object without regard to case; a missing or
                    // unknown type maps the field onto the customer itself.
                    switch (definition.EntityType?.ToLowerInvariant())
                    {
                        case "visitaddress":
                            address1.MapPropertyValue(definition.UniqueName, field.Value, definition.ValueToBackoffice);
                            break;
                        case "deliveryaddress":
                            address2.MapPropertyValue(definition.UniqueName, field.Value, definition.ValueToBackoffice);
                            break;
                        case "maincontactperson":
                            contactPerson.MapPropertyValue(definition.UniqueName, field.Value, definition.ValueToBackoffice);
                            break;
                        default:
                            _editCustomer.MapPropertyValue(definition.UniqueName, field.Value, definition.ValueToBackoffice);
                            break;
                    }

                    // A field that carries a custom field id is also stored in DynamicFields under
                    // that id, with the back-office value preferred over the typed one. Value Gold
                    // with ValueToBackoffice G stores G; with a blank ValueToBackoffice it stores
                    // Gold.
                    if (definition.CustomFieldId.HasValue)
                    {
                        if (definition.CustomFieldId.Value != Guid.Empty)
                        {
                            _editCustomer.DynamicFields.AddOrUpdate(definition.CustomFieldId.Value, new FreeField
                            {
                                Name = definition.UniqueName,
                                Value = string.IsNullOrWhiteSpace(definition.ValueToBackoffice) ? field.Value : definition.ValueToBackoffice
                            });
                        }
                    }
                }
            }
            return _editCustomer;
        }

        public async Task<OcrAnalysisResult> AnalyzeFile(byte[] file)
        {
            try
            {
                var result = await RealTimeDataService.AnalyzeFile(file);
                // A missing result, or one without fields, becomes an OcrAnalyzeException so the
                // single catch below reports it. Other exceptions leave this method.
                if (result == null || !result.Fields.Any())
                {
                    throw new OcrAnalyzeException { Reason = "ErrorNoAnalyzedResults" };
                }

                return result;
            }
            catch (OcrAnalyzeException e)
            {
                if (!string.IsNullOrEmpty(e.Reason))
                {
                    ShowError("Erroranalyzer".Translate() + "\r\n" + e.Reason);
                }
                else
                {
                    ShowError("Erroranalyzer".Translate());
                }
                // Null tells the caller to stop; ShowOcrAnalysesViewModelAndSaveByteArray returns
                // at once on it.
                return null;
            }
        }

        public async Task ShowOcrAnalysesViewModelAndSaveByteArray(OcrAnalysisResult ocrResult, string picture)
        {
            if (ocrResult == null)
            {
                return;
            }

            // The picture is stored before the check view opens, so it is kept even when the user
            // picks no values.
            await _customerService.StoreBusinessCardAsync(picture);
            var response = await this.ShowViewModel<BusinessCardCheckViewModel, OcrAnalysisResult, List<OcrValueView>>(ocrResult);
            // A null or empty selection leaves the form as it is.
            if (response != null && response.Any())
            {
                this.SetValuesFromOcrSelection(response);
            }
        }

        // Sets the values from the selected analyzed values on the new customer form
        private void SetValuesFromOcrSelection(List<OcrValueView> ocrValues)
        {
            foreach (var ocrSelection in ocrValues)
            {
                // Each selected value is written to the first matching field in every group, so a
                // field that appears in several groups gets the value in each.
                foreach (var section in _newCustomerGroups)
                {
                    // A field matches only when both UniqueName and EntityType are equal; the
                    // comparison is case-sensitive, unlike IsEquals elsewhere. A customer field
                    // may have no EntityType.
                    var valueToSet = section.Fields.FirstOrDefault(x =>
                    x.UniqueName.Equals(ocrSelection.SelectedValue.UniqueName) &&
                    string.Equals(x.EntityType, ocrSelection.SelectedValue.EntityName));

                    if (valueToSet != null && !string.IsNullOrWhiteSpace(ocrSelection.TextValue))
                    {
                        // The value goes into the definition's DefaultValue rather than into a
                        // field view model, which is why Groups is rebuilt below.
                        valueToSet.DefaultValue = ocrSelection.TextValue;
                    }
                }
            }

            // Same visibility rule as in Initialize; clearing _groups makes the next read of
            // Groups build new field view models from the updated definitions.
            this._visibleGroups = _newCustomerGroups.Count != 1 ? _newCustomerGroups.Where(x => !x.DisplayName.IsEquals("[~AvailableFields~]")) : _newCustomerGroups;
            _groups = null;
            RaisePropertyChanged(() => Groups);
        }

        public async Task TakePictureFromBusinessCard()
        {
            // A null or empty result skips the analysis.
            var pictureBase64 = await this.ShowViewModel<TakePictureViewModel, object, string>();
            if (!string.IsNullOrEmpty(pictureBase64))
            {
                // The loading dialog covers both the OCR call and the check view that follows.
                using (ShowLoadingDialog("GettingAnalyzedOcr".Translate()))
                {
                    var ocrResult = await AnalyzeFile(Convert.FromBase64String(pictureBase64));
                    await ShowOcrAnalysesViewModelAndSaveByteArray(ocrResult, pictureBase64);
                }
            }
        }
    }
}
