/*
 * Shows the outcome of sending one stored order: a caption built from order type and customer, the
 * order number and any error text.
 */
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.MvvmcrossEx.Core.ViewModels;

namespace Ixrono.App4Sales.Client.Core.ChildViewModels
{
    public class SendOrderResultViewModel : ViewModelBase
    {
        private StoredOrder _currentOrder;

        public StoredOrder CurrentOrder
        {
            get => _currentOrder;
            // The caption and error are computed from CurrentOrder and raise no change events of
            // their own, so the setter announces them here; without this a bound view keeps the
            // old text.
            set
            {
                SetProperty(() => CurrentOrder, ref _currentOrder, value);
                RaisePropertyChanged(() => OrderDisplayText);
                RaisePropertyChanged(() => ErrorMessage);
            }
        }

        public string ErrorMessage => CurrentOrder?.Order?.ErrorMessage;
        /// <summary>
        /// Needs CurrentOrder and its Order to be non-null. A missing type or customer name leaves
        /// an empty part, e.g. " - Acme".
        /// </summary>
        public string OrderDisplayText => CurrentOrder.Order.OrderType?.Name + " - " + CurrentOrder.Customer?.Name;
        public string OrderNumber => CurrentOrder.Order.OrderNumber;
        public bool HasError => !string.IsNullOrWhiteSpace(ErrorMessage);
    }
}
