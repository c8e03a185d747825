/*
 * A subclass that only forwards both constructors to OrderTypeViewModel, adding no behaviour of
 * its own.
 */
using Ixrono.App4Sales.Client.Models;
using System.Collections.Generic;
using Ixrono.App4Sales.Client.Models.Interfaces;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class OrderTypeMobileViewModel : OrderTypeViewModel
    {
        public OrderTypeMobileViewModel()
        {
        }

        public OrderTypeMobileViewModel(List<IOrderLine> orderLines, List<OrderHeader> headers, bool fromHistory) : base(orderLines, headers, fromHistory)
        {
        }
    }
}
