/*
 * Two switches: one for adding contact persons on orders, one for sending credit cards on.
 */
namespace Ixrono.App4Sales.Client.Models
{
    public class ConnectorCapabilities
    {
        public bool AddNewContactPersonOnOrderEnabled { get; set; }
        public bool SendCreditCardToBackoffice { get; set; }
    }
}
