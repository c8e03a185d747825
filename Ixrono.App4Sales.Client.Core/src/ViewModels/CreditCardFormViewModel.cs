/*
 * A form collects a card holder name, card number, expiry month and year, and CVC for one
 * customer, then submits the card through the real-time data service. The constructor builds the
 * year and month pick lists, and Prepare takes the customer from the navigation request. Save
 * checks the fields in order and sends the card. On success it stores the returned card on the
 * customer and closes the screen. Backoffice errors and REST or card exceptions become error
 * messages, and the form stays open.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixrono.App4Sales.Client.Core.Exceptions;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.ViewModels.Requests;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Responses;
using Ixrono.MvvmcrossEx.Core.Exceptions;
using Ixrono.MvvmcrossEx.Core.Extensions;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class CreditCardFormViewModel : A4SViewModelBase<CreditCardFormViewModelRequest>
    {
        private readonly ICustomerService _customerService;
        private readonly IRealTimeDataService _realTimeDataService;
        public override string Title => "CreditCardFormTitle".Translate();

        private string _name;

        public string Name
        {
            get => _name;
            set => SetProperty(() => Name, ref _name, value);
        }

        private string _creditCardNumber;

        public string CreditCardNumber
        {
            get => _creditCardNumber;
            set => SetProperty(() => CreditCardNumber, ref _creditCardNumber, value);
        }

        private string _cvcCode;

        public string CvcCode
        {
            get => _cvcCode;
            set => SetProperty(() => CvcCode, ref _cvcCode, value);
        }

        public Customer Customer { get; private set; }

        /// <summary>
        /// Initialized inline so SetYearAndMonthValues, called from the constructor, can append to
        /// these lists.
        /// </summary>
        public List<Year> Years { get; private set; } = new();

        private Year _selectedYear;

        public Year SelectedYear
        {
            get => _selectedYear;
            set => SetProperty(() => SelectedYear, ref _selectedYear, value);
        }

        public List<Month> Months { get; private set; } = new();

        private Month _selectedMonth;

        public Month SelectedMonth
        {
            get => _selectedMonth;
            set => SetProperty(() => SelectedMonth, ref _selectedMonth, value);
        }

        public CreditCardFormViewModel(ICustomerService customerService,
            IRealTimeDataService realTimeDataService)
        {
            _customerService = customerService;
            _realTimeDataService = realTimeDataService;
            SetYearAndMonthValues();
        }

        public override void Prepare(CreditCardFormViewModelRequest parameter)
        {
            Customer = parameter.Customer;
        }

        /// <summary>
        /// Years gets six two-digit entries starting at the current year modulo 100, for example 25
        /// gives "25" to "30". Months gets "01" to "12". Both Name and Value hold the same string.
        /// The method appends without clearing, so each further call adds another full set.
        /// </summary>
        public void SetYearAndMonthValues()
        {
            var currentYear = DateTime.Now.Year % 100;
            for (var j = 0; j < 12; j++)
            {
                if (j < 6)
                {
                    var value = (currentYear + j).ToString();
                    Years.Add(new Year { Name = value, Value = value });
                }

                var month = (j + 1).ToString();
                // Pads single-digit months to two characters: 1 becomes "01", while 10 stays "10".
                month = month.Length > 1 ? month : "0" + month;
                Months.Add(new Month { Name = month, Value = month });
            }
        }

        /// <summary>
        /// Validation stops at the first failing check and shows its message, in this order: name,
        /// card number, then month and year. Nothing is sent until all of them pass.
        /// </summary>
        public async Task Save()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(Name))
                {
                    ShowError("NameMustBeFilledIn".Translate());
                    return;
                }

                if (string.IsNullOrWhiteSpace(CreditCardNumber))
                {
                    ShowError("CreditCardNumberMustBeFilledIn".Translate());
                    return;
                }

                if (SelectedMonth == null || SelectedYear == null)
                {
                    ShowError("RequestedFieldsError".Translate());
                    return;
                }

                CreditCardResponse creditCardData = null;
                // The dialog is disposed as soon as the send returns or throws, before the result
                // is inspected.
                using (ShowLoadingDialog("PleaseWait"))
                {
                    // The padded month and year strings are turned into integers, so "03" becomes
                    // 3 and "27" becomes 27. The customer's Code links the card to that customer.
                    creditCardData = await _realTimeDataService.SendCreditCard(new CreditCard
                    {
                        Name = Name,
                        Number = CreditCardNumber,
                        ValidityMonth = Convert.ToInt32(SelectedMonth.Value),
                        ValidityYear = Convert.ToInt32(SelectedYear.Value),
                        Cvc = CvcCode,
                        CustomerCode = Customer.Code
                    });
                }

                // A null response is turned into a CreditCardException, so the catch below shows
                // "No creditcard result".
                if (creditCardData is null)
                {
                    throw new CreditCardException("No creditcard result");
                }

                // A null ErrorMessage means success. The card from the response is stored on the
                // customer before the form closes itself.
                if (creditCardData.ErrorMessage is null)
                {
                    await _customerService.StoreCreditCardAtCustomer(Customer, creditCardData.CreditCard);

                    await NavigationService.Close(this);
                    return;
                }

                // Error
                if (string.IsNullOrWhiteSpace(creditCardData.ErrorMessage.BackofficeMessage))
                {
                    // Without a backoffice message, only the user-facing message is shown.
                    // Otherwise the backoffice detail is added below it under "Technical
                    // information".
                    ShowError(creditCardData.ErrorMessage.Message);
                }
                else
                {
                    ShowError(
                        $"{creditCardData.ErrorMessage.Message}\r\nTechnical information:\r\n{creditCardData.ErrorMessage.BackofficeMessage}");
                }
            }
            catch (RestException restException)
            {
                // Only RestException and CreditCardException are handled here; any other exception
                // propagates to the caller.
                ShowError(restException.GetErrorMessage());
            }
            catch (CreditCardException e)
            {
                ShowError(e.Message);
            }
        }

        public void Back()
        {
            // Closes without sending or storing anything entered in the form.
            NavigationService.Close(this);
        }
    }
}
