/*
 * Exception type with no message or data of its own, signalling a value that is not unique.
 */
using System;

namespace Ixrono.App4Sales.Client.Core.Exceptions
{
    public class NotUniqueException : Exception
    {
        public NotUniqueException()
        {
        }
    }
}
