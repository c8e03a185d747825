/*
 * Exception for a failed OCR analysis, with a settable Reason that the constructor leaves null.
 */
using System;

namespace Ixrono.App4Sales.Client.Core.Exceptions
{
    public class OcrAnalyzeException : Exception
    {
        public string Reason { get; set; }

        public OcrAnalyzeException() : base()
        {
        }
    }
}
