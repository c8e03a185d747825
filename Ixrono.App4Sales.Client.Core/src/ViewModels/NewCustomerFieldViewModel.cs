/*
 * Holds the value of one configurable field on a new-customer form. Setting FieldDefinition
 * applies the field's default. Each typed property (text, yes/no, date, language, country, price
 * list, payment condition, gender, VAT, dropdown) writes a string form into Value when it is set,
 * so Value reflects the setter run last. Each pick list starts with an empty "Choose" entry and is
 * built on first read, but only if Type matches. All lists except the dropdown one are static and
 * shared by every instance. Type must be set before FieldDefinition, or the defaults look in the
 * wrong list.
 */
using MvvmCross;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Enums;
using Ixrono.MvvmcrossEx.Core.Common;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Ixrono.MvvmcrossEx.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class NewCustomerFieldViewModel : NotifyPropertyChanged
    {
        #region Variables

        NewCustomerField _fieldDefinition;
        NewCustomerFieldType _type;
        string _textValue;
        bool _booleanValue;
        DateTime _dateValue;
        Language _languageValue;
        /// <summary>
        /// Static lists like this one are built once and shared by all instances; ResetSources
        /// clears only the price-list and payment-condition lists.
        /// </summary>
        static List<Language> _languages;
        Country _countryValue;
        static List<Country> _countries;
        PriceList _priceListValue;
        static List<PriceList> _priceListSource;
        PaymentCondition _paymentConditionValue;
        static List<PaymentCondition> _paymentConditionSource;
        SelectableObject _genderValue;
        static List<SelectableObject> _genderSource;
        SelectableObject _vatLiableValue;
        static List<SelectableObject> _vatLiableSource;
        CustomDropdownValue _dropdownValue;
        /// <summary>
        /// Not static: each field builds its dropdown list from its own definition.
        /// </summary>
        List<CustomDropdownValue> _dropdownSource;

        #endregion

        #region Properties

        /// <summary>
        /// SetDefaultValues runs on every assignment, outside SetProperty, and reads Type as it
        /// stands at that moment.
        /// </summary>
        public NewCustomerField FieldDefinition { get => _fieldDefinition; set { SetProperty(() => FieldDefinition, ref _fieldDefinition, value); SetDefaultValues(); } }
        public NewCustomerFieldType Type { get => _type; set => SetProperty(() => Type, ref _type, value); }
        /// <summary>
        /// Requires FieldDefinition to be set.
        /// </summary>
        public string Label => FieldDefinition.DisplayName.Translate();
        /// <summary>
        /// Plain property with no change notification; the typed setters write it as a side effect.
        /// </summary>
        public string Value { get; set; }
        public string TextValue { get => _textValue; set { SetProperty(() => TextValue, ref _textValue, value); Value = value; } }
        /// <summary>
        /// Stored as "True" or "False".
        /// </summary>
        public bool BooleanValue { get => _booleanValue; set { SetProperty(() => BooleanValue, ref _booleanValue, value); Value = value.ToString(); } }
        /// <summary>
        /// Written as year, month and day with no separators, the same format the date default is
        /// parsed with.
        /// </summary>
        public DateTime DateValue { get => _dateValue; set { SetProperty(() => DateValue, ref _dateValue, value); Value = value.ToString("yyyyMMdd"); } }
        /// <summary>
        /// Clearing the selection makes Value null, while the "Choose" entry gives its empty
        /// IsoCode.
        /// </summary>
        public Language LanguageValue { get => _languageValue; set { SetProperty(() => LanguageValue, ref _languageValue, value); Value = value?.IsoCode; } }
        public List<Language> LanguageSource
        {
            get
            {
                if (_languages != null)
                    return _languages;

                // When another Type reads this list, it returns null without caching, so a later
                // Language field still builds the list.
                if (Type == NewCustomerFieldType.Language)
                {
                    _languages = new List<Language>() { new Language(){ IsoCode = "", Value = "Choose".Translate()} };
                    _languages.AddRange(Mvx.IoCProvider.Resolve<IStorageService>().GetLanguages());
                }

                return _languages;
            }
        }

        public Country CountryValue { get => _countryValue; set { SetProperty(() => CountryValue, ref _countryValue, value); Value = value?.IsoCode; } }
        public List<Country> CountrySource
        {
            get
            {
                if (_countries != null)
                    return _countries;

                if (Type == NewCustomerFieldType.Country)
                {
                    _countries = new List<Country>() { new Country() { IsoCode = "", Value = "Choose".Translate()} };
                    _countries.AddRange(Mvx.IoCProvider.Resolve<IStorageService>().GetCountries());
                }

                return _countries;
            }
        }

        public PriceList PriceListValue { get => _priceListValue; set { SetProperty(() => PriceListValue, ref _priceListValue, value); Value = value?.Id.ToString(); } }
        public List<PriceList> PriceListSource
        {
            get
            {
                if (_priceListSource != null)
                    return _priceListSource;

                if (Type == NewCustomerFieldType.PriceList)
                {
                    _priceListSource = new List<PriceList>() { new PriceList() { Code = "", Description = "Choose".Translate() } };
                    // Only price lists marked Selectable are offered.
                    _priceListSource.AddRange(Mvx.IoCProvider.Resolve<IStorageService>().GetList<PriceList>().Where(x => x.Selectable));
                }

                return _priceListSource;
            }
        }

        public PaymentCondition PaymentConditionValue { get => _paymentConditionValue; set { SetProperty(() => PaymentConditionValue, ref _paymentConditionValue, value); Value = value?.Code; } }
        public List<PaymentCondition> PaymentConditionSource
        {
            get
            {
                if (_paymentConditionSource != null)
                    return _paymentConditionSource;

                if (Type == NewCustomerFieldType.PaymentCondition)
                {
                    _paymentConditionSource = new List<PaymentCondition>() { new PaymentCondition() { Code = "", Description = "Choose".Translate() } };
                    _paymentConditionSource.AddRange(Mvx.IoCProvider.Resolve<IStorageService>().GetList<PaymentCondition>());
                }

                return _paymentConditionSource;
            }
        }

        public SelectableObject GenderValue { get => _genderValue; set { SetProperty(() => GenderValue, ref _genderValue, value); Value = value?.Code; } }
        public List<SelectableObject> GenderSource
        {
            get
            {
                if (_genderSource != null)
                    return _genderSource;

                if (Type == NewCustomerFieldType.Gender)
                {
                    _genderSource = new List<SelectableObject>() 
                    {   new SelectableObject { Code = "", Name = "Choose".Translate()},
                        new SelectableObject { Code = "Male", Name = "Male".Translate()},
                        new SelectableObject { Code = "Female", Name = "Female".Translate()}
                    };
                }

                return _genderSource;
            }
        }

        public SelectableObject VatLiableValue { get => _vatLiableValue; set { SetProperty(() => VatLiableValue, ref _vatLiableValue, value); Value = value?.Code; } }
        public List<SelectableObject> VatLiableSource
        {
            get
            {
                if (_vatLiableSource != null)
                    return _vatLiableSource;

                if (Type == NewCustomerFieldType.VatLiable)
                {
                    // These codes match how a bool prints, so a default of "True" or "False" finds
                    // its entry.
                    _vatLiableSource = new List<SelectableObject>()
                    {   new SelectableObject { Code = "", Name = "Choose".Translate()},
                        new SelectableObject { Code = "True", Name = "VatLiable".Translate()},
                        new SelectableObject { Code = "False", Name = "NotVatLiable".Translate()}
                    };
                }

                return _vatLiableSource;
            }
        }

        /// <summary>
        /// Id is nullable; the "Choose" entry has a null Id, so selecting it sets Value to null.
        /// </summary>
        public CustomDropdownValue DropdownValue { get => _dropdownValue; set { SetProperty(() => DropdownValue, ref _dropdownValue, value); Value = value?.Id?.ToString(); } }
        public List<CustomDropdownValue> DropdownSource
        {
            get
            {
                if (_dropdownSource != null)
                    return _dropdownSource;

                if (Type == NewCustomerFieldType.Dropdown)
                {
                    _dropdownSource = new List<CustomDropdownValue>() { new CustomDropdownValue() { Id = null, Name = "Choose".Translate() } };
                    // FieldDefinition and its DropdownValues must be non-null at the first read,
                    // since AddRange throws on a null collection.
                    _dropdownSource.AddRange(FieldDefinition.DropdownValues);
                }

                return _dropdownSource;
            }
        }
        #endregion

        /// <summary>
        /// The next read rebuilds these two lists from storage; the language, country, gender and
        /// VAT lists stay cached.
        /// </summary>
        public  static void ResetSources()
        {
            _paymentConditionSource = null;
            _priceListSource = null;
        }

        void SetDefaultValues()
        {
            // With no default every typed value is reset, and the date falls back to the current
            // time; the last setter run determines Value, so a yes/no or date field sets its own
            // shown value last.
            if (string.IsNullOrWhiteSpace(FieldDefinition?.DefaultValue))
            {
                TextValue =  null;
                BooleanValue =  false;
                DateValue = DateTime.Now;
                 LanguageValue = null;
                 CountryValue = null;
                 PriceListValue = null;
                 PaymentConditionValue = null;
                GenderValue = null;
                 VatLiableValue = null;
                DropdownValue = null;
                if (Type == NewCustomerFieldType.Boolean)
                    BooleanValue = false;
                else if (Type == NewCustomerFieldType.Date)
                    DateValue = DateTime.Now;
                return;
            }

            // With a default present, only the property for Type is set, and other typed values
            // keep what they had. For example, Type Gender with default "Female" selects the
            // Female entry and sets Value to "Female".
            switch (Type)
            {
                case NewCustomerFieldType.Country:
                    // When no entry matches, FirstOrDefault gives null, so the selection and Value
                    // become null.
                    CountryValue = CountrySource?.FirstOrDefault(x => x.IsoCode.IsEquals(FieldDefinition.DefaultValue));
                    break;
                case NewCustomerFieldType.Dropdown:
                    // Entries with a null Id, such as "Choose", are skipped.
                    DropdownValue = DropdownSource?.FirstOrDefault(x => x.Id.HasValue && x.Id.ToString().IsEquals(FieldDefinition.DefaultValue));
                    break;
                case NewCustomerFieldType.Gender:
                    GenderValue = GenderSource?.FirstOrDefault(x => x.Code.IsEquals(FieldDefinition.DefaultValue));
                    break;
                case NewCustomerFieldType.Language:
                    LanguageValue = LanguageSource?.FirstOrDefault(x => x.IsoCode.IsEquals(FieldDefinition.DefaultValue));
                    break;
                case NewCustomerFieldType.PriceList:
                    PriceListValue = PriceListSource?.FirstOrDefault(x => x.Id.ToString().IsEquals(FieldDefinition.DefaultValue));
                    break;
                case NewCustomerFieldType.VatLiable:
                    VatLiableValue = VatLiableSource?.FirstOrDefault(x => x.Code.IsEquals(FieldDefinition.DefaultValue));
                    break;
                case NewCustomerFieldType.PaymentCondition:
                    PaymentConditionValue = PaymentConditionSource?.FirstOrDefault(x => x.Code.IsEquals(FieldDefinition.DefaultValue));
                    break;
                case NewCustomerFieldType.Boolean:
                    BooleanValue = FieldDefinition.DefaultValue.TryParseStringToBool();
                    break;
                case NewCustomerFieldType.Date:
                    // Uses the same format DateValue writes, so a stored default and the Value it
                    // produces use one form.
                    DateValue = FieldDefinition.DefaultValue.TryParseStringToDateTime("yyyyMMdd");
                    break;
                default:
                    // Covers text and any type not listed above.
                    TextValue = FieldDefinition.DefaultValue;
                    break;
            }
        }
    }

    
}
