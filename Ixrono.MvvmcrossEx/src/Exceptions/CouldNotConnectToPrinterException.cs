using System;

namespace Ixrono.MvvmcrossEx.Plugins.Exceptions
{
    /// <summary>
    /// Raised when a label printer can't be reached; both constructors leave InnerException unset.
    /// </summary>
    public class CouldNotConnectToPrinterException : Exception
    {
        public CouldNotConnectToPrinterException()
        {
        }

        public CouldNotConnectToPrinterException(string message)
            : base(message)
        {
        }
    }
}
