/*
 * Asks for the delivery dates of the listed item codes.
 */
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Models.Requests
{
    public class GetDeliveryDatesRequest : BaseRequest
    {
        public List<string> ItemCodes { get; set; }
    }
}
