/*
 * Pairs a stored order with the order status to restore it under, so a view model gets both in one
 * object; both are set in the constructor and stay writable.
 */
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Models.Enums;

namespace Ixrono.App4Sales.Client.Core.ViewModels.Requests
{
    public class RestoreOrderViewModelRequest
    {
        public RestoreOrderViewModelRequest(StoredOrder order, OrderStatus status)
        {
            Order = order;
            Status = status;
        }

        public StoredOrder Order { get; set; }
        public OrderStatus Status { get; set; }
    }
}
