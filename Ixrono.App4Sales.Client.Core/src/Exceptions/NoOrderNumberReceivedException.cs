/*
 * Exception that carries the OrderGuid of the order for which no order number was received.
 */
using System;

namespace Ixrono.App4Sales.Client.Core.Exceptions
{
    public class NoOrderNumberReceivedException : Exception
    {
        public Guid OrderGuid { get; set; }

        public NoOrderNumberReceivedException(Guid orderGuid)
        {
            OrderGuid = orderGuid;
        }
    }
}
