/*
 * Pairs a customer Guid with a code string; the constructor sets both, and both stay writable
 * afterwards.
 */
using System;

namespace Ixrono.App4Sales.Client.Models.Requests
{
    public class OrderCustomerRequest
    {
        public OrderCustomerRequest(Guid customerGuid, string code)
        {
            CustomerGuid = customerGuid;
            Code = code;
        }

        public Guid CustomerGuid { get; set; }
        public string Code { get; set; }
    }
}
