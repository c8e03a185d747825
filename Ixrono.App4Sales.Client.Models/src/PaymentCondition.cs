/*
 * A payment condition code with the description that ToString returns for display.
 */
namespace Ixrono.App4Sales.Client.Models
{
    public class PaymentCondition
    {
        public string Code { get; set; }
        public string Description { get; set; }

        /// <summary>How a list shows it.</summary>
        public override string ToString() => Description;
    }
}
