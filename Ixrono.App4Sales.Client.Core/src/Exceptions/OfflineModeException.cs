/*
 * Exception type with no message or data of its own, for offline mode.
 */
using System;

namespace Ixrono.App4Sales.Client.Core.Exceptions
{
    public class OfflineModeException : Exception
    {
        public OfflineModeException()
        {
        }
    }
}
