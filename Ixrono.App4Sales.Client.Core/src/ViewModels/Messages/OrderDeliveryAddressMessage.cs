using Ixrono.App4Sales.Client.Models;
using MvvmCross.Plugin.Messenger;

namespace Ixrono.App4Sales.Client.Core.ViewModels.Messages
{
    /// <summary>
    /// The delivery address chosen for the open order.
    /// </summary>
    public class OrderDeliveryAddressMessage : MvxMessage
    {
        public OrderDeliveryAddressMessage(object sender, Address deliveryAddress) : base(sender)
        {
            DeliveryAddress = deliveryAddress;
        }

        public Address DeliveryAddress { get; }
    }
}
