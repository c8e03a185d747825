/*
 * Exception whose message wraps the backoffice's reply when a credit card could not be sent.
 */
using System;

namespace Ixrono.App4Sales.Client.Core.Exceptions
{
    public class CreditCardException : Exception
    {
        public CreditCardException(string message) : base($"Credit card could not be send to the backoffice. Message from backoffice: {message}")
        {
        }
    }
}
