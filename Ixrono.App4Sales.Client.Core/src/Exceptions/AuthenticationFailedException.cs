/*
 * Exception for failed authentication, carrying a message and optionally the exception that caused
 * it.
 */
using System;

namespace Ixrono.App4Sales.Client.Core.Exceptions
{
    public class AuthenticationFailedException : Exception
    {
        public AuthenticationFailedException(string message) : base(message)
        { }

        public AuthenticationFailedException(string message, Exception innerException) : base(message, innerException)
        { }
    }
}
