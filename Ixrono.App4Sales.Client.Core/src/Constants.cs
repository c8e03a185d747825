/*
 * Supplies the fallback order types and order line column headers as static properties. Each
 * property has an expression body, so every read builds a new list, and a caller that changes its
 * copy leaves later readers unaffected.
 */
using System.Collections.Generic;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Enums;

namespace Ixrono.App4Sales.Client.Core
{
    /// <summary>
    /// What the app uses while the server has sent no order types or order line headers.
    /// </summary>
    public static class Constants
    {
        public static List<OrderType> DefaultOrderTypes => new List<OrderType>
        {
            new OrderType { Name = "Order", OnRelationCard = true }
        };

        /// <summary>
        /// Columns run left to right by Position 0 to 4. The three numeric columns are
        /// right-aligned, and only Total is bold.
        /// </summary>
        public static List<OrderHeader> DefaultOrderHeaders => new List<OrderHeader>
        {
            new OrderHeader { Name = "Itemcode", Position = 0, NameVisible = true },
            new OrderHeader { Name = "ItemDescription", Position = 1, NameVisible = true },
            new OrderHeader { Name = "Amount", Position = 2, NameVisible = true, Alignment = Alignment.Right },
            new OrderHeader { Name = "CustomerPrice", Position = 3, NameVisible = true, Alignment = Alignment.Right },
            new OrderHeader { Name = "Total", Position = 4, NameVisible = true, Alignment = Alignment.Right, Bold = true }
        };
    }
}
