using Ixrono.App4Sales.Client.Models;
using MvvmCross.Plugin.Messenger;

namespace Ixrono.App4Sales.Client.Core.ViewModels.Messages
{
    /// <summary>
    /// The contact person chosen for the open order.
    /// </summary>
    public class OrderContactPersonMessage : MvxMessage
    {
        public OrderContactPersonMessage(object sender, ContactPerson contactPerson) : base(sender)
        {
            ContactPerson = contactPerson;
        }

        public ContactPerson ContactPerson { get; }
    }
}
