/*
 * Exception for an invalid license; when created without an argument, its message reports too many
 * active users.
 */
using System;

namespace Ixrono.App4Sales.Client.Core.Exceptions
{
    public class LicenseExpiredException: Exception
    {
        public LicenseExpiredException() : base("Your license is not valid, too many active users")  {}

        public LicenseExpiredException(string message) : base(message) { }
    }
}
