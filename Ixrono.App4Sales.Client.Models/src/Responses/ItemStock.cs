/*
 * Wraps a list of StockValue entries, each a string key and value.
 */
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Models.Responses
{
    public class ItemStock
    {
        public List<StockValue> StockValues { get; set; }
    }
}
