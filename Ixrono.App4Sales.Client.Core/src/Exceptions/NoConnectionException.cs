/*
 * Exception for a missing connection, offering the standard constructors: none, a message, or a
 * message with an inner exception.
 */
using System;

namespace Ixrono.App4Sales.Client.Core.Exceptions
{
    public class NoConnectionException : Exception
    {
        public NoConnectionException()
        {
        }

        public NoConnectionException(string message) : base(message)
        {
        }

        public NoConnectionException(string message, Exception inner) : base(message, inner)
        {
        }

    }
}
