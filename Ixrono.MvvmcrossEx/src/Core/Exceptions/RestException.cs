using System;

namespace Ixrono.MvvmcrossEx.Core.Exceptions
{
    /// <summary>
    /// A REST call the server did not answer with success: its status, body and, when the body is
    /// the JSON error shape, that error.
    /// </summary>
    public class RestException : Exception
    {
        public RestException(string message, Exception innerException = null) : base(message, innerException)
        {
        }

        public string Content { get; set; }
        public string StatusDescription { get; set; }
        public RestErrorResponse ErrorResponse { get; set; }
    }

    /// <summary>
    /// The server's error body: { "Message": ..., "ExceptionMessage": ... }.
    /// </summary>
    public class RestErrorResponse
    {
        public string Message { get; set; }
        public string ExceptionMessage { get; set; }
    }
}
