/*
 * Exception type with no data; SendOrderWithErrorHandling turns it into a translated price-changed
 * message.
 */
using System;

namespace Ixrono.App4Sales.Client.Core.Exceptions
{
    public class PriceHasBeenChangedException : Exception
    {
        public PriceHasBeenChangedException()
        {
        }
    }
}
