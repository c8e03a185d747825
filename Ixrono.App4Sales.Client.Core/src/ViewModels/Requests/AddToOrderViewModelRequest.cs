using System.Collections.Generic;
using Ixrono.App4Sales.Client.Core.Models;

namespace Ixrono.App4Sales.Client.Core.ViewModels.Requests
{
    /// <summary>
    /// What to add to or change on the order: an item by its code, one order line, or several.
    /// A quantity of -1 leaves the quantity to the screen.
    /// </summary>
    public class AddToOrderViewModelRequest
    {
        public AddToOrderViewModelRequest(string itemCode, decimal quantity = -1, bool hideDetailsButton = false)
        {
            ItemCode = itemCode;
            Quantity = quantity;
            HideDetailsButton = hideDetailsButton;
        }

        public AddToOrderViewModelRequest(OrderLine orderLine, bool hideDetailsButton)
        {
            OrderLine = orderLine;
            ItemCode = orderLine?.Item?.ItemCode;
            HideDetailsButton = hideDetailsButton;
        }

        public AddToOrderViewModelRequest(List<OrderLine> orderLines)
        {
            OrderLines = orderLines;
        }

        public string ItemCode { get; set; }
        public decimal Quantity { get; set; }
        public bool HideDetailsButton { get; set; }
        public OrderLine OrderLine { get; set; }
        public List<OrderLine> OrderLines { get; set; }
    }
}
