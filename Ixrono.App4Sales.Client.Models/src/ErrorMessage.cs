/*
 * Keeps an error's user message apart from the backoffice's own message.
 */
namespace Ixrono.App4Sales.Client.Models
{
    public class ErrorMessage
    {
        public string BackofficeMessage { get; set; }
        public string Message { get; set; }
    }
}
