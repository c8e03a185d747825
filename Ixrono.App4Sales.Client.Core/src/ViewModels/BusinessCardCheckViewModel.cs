/*
 * Lets the user check text read from a business card by pairing each OCR field with the customer
 * field it should fill, then returns the confirmed pairs to the caller. Prepare loads the stored
 * card image path and builds Fields. The user may then change each row's SelectedValue among the
 * Options list that all rows share. Save returns the chosen pairs and closes the view. The targets
 * come from the customer service's new-customer field groups, and a "..." entry stands for leaving
 * a text unassigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.ViewModels;
using Ixrono.App4Sales.Client.Core.Comparers;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Models;
using Ixrono.Plugin.Ocr.Shared;
using static Ixrono.MvvmcrossEx.Core.Extensions.StringExtensions;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    /// <summary>
    /// The first type argument is the navigation parameter received by Prepare; the second is the
    /// result handed to NavigationService.Close in Save.
    /// </summary>
    public class BusinessCardCheckViewModel : A4SViewModelBase<OcrAnalysisResult, List<OcrValueView>>
    {
        private ICustomerService _customerService;
        private string _image;
        private List<OcrValueView> _fields;

        /// <summary>
        /// Unique names of new-customer fields that SetFields filters out, so card text can never
        /// be assigned to them.
        /// </summary>
        private const string PaymentCondition = "PaymentConditionCode";
        private const string VatCode = "VatCode";
        private const string Discount = "Discount";
        private const string VatLiable = "VatLiable";
        private const string Pricelist = "UsesPriceField";
        private const string Password = "PasswordWebshop";
        private const string Note = "CustomerNote";
        private const string Gender = "Gender";

        /// <summary>
        /// Used as both the unique name and the entity name of the "..." option, which means the
        /// text is not assigned; Save drops rows that carry it.
        /// </summary>
        private const string _None_ = "_None_";

        public string Image
        {
            get => _image;
            set => SetProperty(() => Image, ref _image, value);
        }

        public List<OcrValueView> Fields
        {
            get => _fields;
            set => SetProperty(() => Fields, ref _fields, value);
        }

        public BusinessCardCheckViewModel(ICustomerService customerService)
        {
            _customerService = customerService;
        }

        /// <summary>
        /// The image path is set before the rows, and both are in place before Save can run, since
        /// Save reads Fields.
        /// </summary>
        public override void Prepare(OcrAnalysisResult parameter)
        {
            Image = _customerService.GetBusinessCardPath();
            SetFields(parameter);
        }

        private void SetFields(OcrAnalysisResult ocrAnalysisResult)
        {
            // Flattens all groups into one target list and keeps only fields visible in the app
            // and outside the excluded set. Each label reads as the translated display name
            // followed by the translated entity in brackets, so fields of different entities that
            // share a display name can be told apart.
            var nameFields = _customerService.GetNewCustomerGroups().SelectMany(x => x.Fields.Where(e => !e.UniqueName.Equals(Gender)
                                                                                                                                            && !e.UniqueName.Equals(Note)
                                                                                                                                            && !e.UniqueName.Equals(Password)
                                                                                                                                            && !e.UniqueName.Equals(Pricelist)
                                                                                                                                            && !e.UniqueName.Equals(VatLiable)
                                                                                                                                            && !e.UniqueName.Equals(Discount)
                                                                                                                                            && !e.UniqueName.Equals(VatCode)
                                                                                                                                            && !e.UniqueName.Equals(PaymentCondition)
                                                                                                                                            && e.VisibleApp4Sales)
                .Select(y => (DisplayName: y.DisplayName, UName: y.UniqueName, Entity: y.EntityType, SortNumber: y.App4SalesSequence)))
                .Select(z => new OcrFieldSelection { Name = $"{z.DisplayName.Translate()} ({z.Entity.Translate()})", EntityName = z.Entity, UniqueName = z.UName, SortNumber = z.SortNumber }).ToList();
            
            // The "..." option gets sort number 1000, so every row left unassigned carries that
            // sort number.
            nameFields.Add(new OcrFieldSelection { Name = "...", UniqueName = _None_, EntityName = _None_, SortNumber = 1000 });

            // The mapping only looks for real customer fields, so the "..." entry in the list
            // never becomes a mapped value.
            var ocrAnalysisFieldRelation = MapOcrAnalysisConstantsToFields(nameFields);

            Fields = new List<OcrValueView>();
            
            foreach (var fieldDto in ocrAnalysisResult.Fields)
            {
                // An OCR type with no key in the mapping falls back to "...". BestMatchingType
                // must not be null, because Dictionary.TryGetValue throws on a null key.
                var selectedValue = ocrAnalysisFieldRelation.TryGetValue(key: fieldDto.BestMatchingType, out OcrFieldSelection ocrFieldSelection)
                    ? ocrFieldSelection 
                    : nameFields.FirstOrDefault(x => x.UniqueName.Equals(_None_));
                
                // A key can exist with a null value when its target field was filtered out or is
                // missing from the groups. For example, "Website" maps to null if the Customer
                // Website field is not visible in the app, and that text then also falls back to
                // "...".
                selectedValue ??= nameFields.FirstOrDefault(x => x.UniqueName.Equals(_None_));

                // Every row gets the same Options list instance, and its SortNumber is copied from
                // the option selected at this point.
                Fields.Add(new OcrValueView()
                {
                    Options = nameFields,
                    SelectedValue = selectedValue,
                    TextValue = fieldDto.TextValue,
                    SortNumber = selectedValue.SortNumber
                });
            }
            
            // OcrValueComparer sets the order in which the rows are shown.
            Fields.Sort(new OcrValueComparer());
        }

        /// <summary>
        /// Maps OCR field type names to target options by entity name and unique name, and each
        /// value is the first match or null. Both "Address" and "PoBox" resolve to the VisitAddress
        /// AddressLine1 option, so either kind of text preselects the same target.
        /// </summary>
        private Dictionary<string, OcrFieldSelection> MapOcrAnalysisConstantsToFields(List<OcrFieldSelection> ocrFieldSelections)
        {
            return new Dictionary<string, OcrFieldSelection>()
            {
                { "Address" , ocrFieldSelections.FirstOrDefault(x => x.EntityName.Equals("VisitAddress") && x.UniqueName.Equals("AddressLine1")) },
                { "CompanyName" , ocrFieldSelections.FirstOrDefault(x => x.EntityName.Equals("Customer") && x.UniqueName.Equals("CustomerName")) },
                { "ContactName" , ocrFieldSelections.FirstOrDefault(x => x.EntityName.Equals("MainContactPerson") && x.UniqueName.Equals("FullName")) },
                { "EmailContactPerson" , ocrFieldSelections.FirstOrDefault(x => x.EntityName.Equals("MainContactPerson") && x.UniqueName.Equals("Email")) },
                { "Phone" , ocrFieldSelections.FirstOrDefault(x => x.EntityName.Equals("MainContactPerson") && x.UniqueName.Equals("Phonenumber")) },
                { "PhoneMobile" , ocrFieldSelections.FirstOrDefault(x => x.EntityName.Equals("MainContactPerson") && x.UniqueName.Equals("MobileNumber")) },
                { "PostalCode" , ocrFieldSelections.FirstOrDefault(x => x.EntityName.Equals("VisitAddress") && x.UniqueName.Equals("PostCode")) },
                { "Website" , ocrFieldSelections.FirstOrDefault(x => x.EntityName.Equals("Customer") && x.UniqueName.Equals("Website")) },
                { "ContactTitle" , ocrFieldSelections.FirstOrDefault(x => x.EntityName.Equals("MainContactPerson") && x.UniqueName.Equals("Function")) },
                { "Country" , ocrFieldSelections.FirstOrDefault(x => x.EntityName.Equals("VisitAddress") && x.UniqueName.Equals("Iso2")) },
                { "FirstNameContactPerson" , ocrFieldSelections.FirstOrDefault(x => x.EntityName.Equals("MainContactPerson") && x.UniqueName.Equals("FirstName")) },
                { "LastNameContactPerson" , ocrFieldSelections.FirstOrDefault(x => x.EntityName.Equals("MainContactPerson") && x.UniqueName.Equals("LastName")) },
                { "PoBox" , ocrFieldSelections.FirstOrDefault(x => x.EntityName.Equals("VisitAddress") && x.UniqueName.Equals("AddressLine1")) },
            };
        }

        public async Task Save()
        {
            // Keeps only rows assigned to a real field, orders them by SortNumber and hands them
            // to the caller as the navigation result.
            var list = Fields.Where(x => x.SelectedValue != null && !x.SelectedValue.UniqueName.Equals(_None_)).OrderBy(x => x.SortNumber).ToList();
            await NavigationService.Close(this, list);
        }
    }
}
