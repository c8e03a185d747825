/*
 * A screen shows a customer's stored credit card masked, opens the entry form for a new card, and
 * removes the card after confirmation. Setting Customer re-raises the derived card properties, and
 * OnResume raises every property so a card saved in the form appears when the screen returns.
 */
using System.Threading.Tasks;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.ViewModels.Requests;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core.Extensions;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class CreditCardViewModel : A4SViewModelBase<Customer>
    {
        private readonly ICustomerService _customerService;

        private Customer _customer;

        public Customer Customer
        {
            get => _customer;
            set
            {
                SetProperty(() => Customer, ref _customer, value);
                RaisePropertyChanged(() => CreditCardNumber);
                RaisePropertyChanged(() => CreditCardValidation);
                RaisePropertyChanged(() => HasCreditcard);
            }
        }

        /// <summary>
        /// Customer must already be set by Prepare; a missing CreditCard or a blank Number makes
        /// this false.
        /// </summary>
        public bool HasCreditcard => !(string.IsNullOrWhiteSpace(Customer.CreditCard?.Number));
        /// <summary>
        /// Only the stored Number is appended after the mask; with no card the result is the mask
        /// alone.
        /// </summary>
        public string CreditCardNumber => "**** **** **** " + Customer.CreditCard?.Number;


        public string CreditCardValidation =>  
            "CreditCardValidation".Translate() + " " + Customer.CreditCard?.Validity;

        public override string Title => "CreditCardTitle".Translate();


        public CreditCardViewModel(ICustomerService customerService)
        {
            _customerService = customerService;
        }

        public override void Prepare(Customer parameter)
        {
            Customer = parameter;
        }

        public override async Task OnResume()
        {
            await base.OnResume();
            await RaiseAllPropertiesChanged();
        }

        public async Task FillManual()
        {
            await this.ShowViewModel<CreditCardFormViewModel, CreditCardFormViewModelRequest>(new(Customer));
        }

        public void RemoveCreditCard()
        {
            // Only a confirmed answer stores a null card and raises all properties, so
            // HasCreditcard becomes false and the masked number loses its digits.
            ShowConfirmDialog("RemoveCreditCard".Translate(), "RemoveCreditCardTitle".Translate(), (confirmed) =>
            {
                if (confirmed)
                {
                    _customerService.StoreCreditCardAtCustomer(Customer, null);
                    RaiseAllPropertiesChanged();
                }
            });
        }

        public void Back()
        {
            NavigationService.Close(this);
        }
    }
}
