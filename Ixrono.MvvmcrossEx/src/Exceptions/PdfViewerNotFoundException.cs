/*
 * Exception type adding nothing beyond an optional message that is passed to the base Exception.
 */
using System;

namespace Ixrono.MvvmcrossEx.Plugins.Exceptions
{
    public class PdfViewerNotFoundException : Exception
    {
        public PdfViewerNotFoundException()
        {
        }

        public PdfViewerNotFoundException(string message)
            : base(message)
        {
        }
    }
}
