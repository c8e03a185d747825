/*
 * Holds delivery dates as a list of string-to-string OptKvp pairs.
 */
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Models.Responses
{
    public class ItemDeliveryDate
    {
        public List<OptKvp<string, string>> DeliveryDates { get; set; }
    }
}
