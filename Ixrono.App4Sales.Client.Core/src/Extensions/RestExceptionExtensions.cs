/*
 * Picks a readable message from a RestException, preferring the parsed error response, then the
 * raw content, then the status description, and finally the exception message. Any "ERROR:" marker
 * is stripped from the text.
 */
using Ixrono.MvvmcrossEx.Core.Exceptions;
using Ixrono.MvvmcrossEx.Core.Extensions;
using System;

namespace Ixrono.App4Sales.Client.Core.Extensions
{
    public static class RestExceptionExtensions
    {
        private const string ErrorNameResolutionFailure = "Error: NameResolutionFailure";

        public static string GetErrorMessage(this RestException exception)
        {
            // When an ErrorResponse is present, its ExceptionMessage wins over Message and the
            // later sources are never consulted, even if the result is null or "".
            if (exception.ErrorResponse != null)
            {
                if (!string.IsNullOrEmpty(exception.ErrorResponse.ExceptionMessage))
                {
                    // For example, "ERROR: Item blocked" becomes "Item blocked". Replace removes
                    // every occurrence and is case-sensitive.
                    return exception.ErrorResponse.ExceptionMessage.Replace("ERROR:", "").Trim();
                }

                return exception.ErrorResponse.Message?.Replace("ERROR:", "").Trim();
            }

            if (!string.IsNullOrEmpty(exception.Content))
            {
                return exception.Content.Replace("ERROR:", "").Trim();
            }

            // problem: when no internet connection
            if (exception.StatusDescription == "NameResolutionFailure" || exception.Message == ErrorNameResolutionFailure)
            {
                // A name-resolution failure is recognised either by the status description or by
                // the full exception message, and it is shown as a translated text.
                return "NameResolutionFailure".Translate();
            }

            if (!string.IsNullOrWhiteSpace(exception.StatusDescription))
            {
                return exception.StatusDescription;
            }

            // fallback
            return exception.Message?.Replace("ERROR:", "").Trim();
        }
    }
}
