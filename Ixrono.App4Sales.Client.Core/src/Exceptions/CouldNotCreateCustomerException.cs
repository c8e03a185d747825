/*
 * Exception type for a customer that could not be created; it carries no message.
 */
using System;

namespace Ixrono.App4Sales.Client.Core.Exceptions
{
    public class CouldNotCreateCustomerException : Exception
    {        
        public CouldNotCreateCustomerException()
        {            
        }
    }
}
