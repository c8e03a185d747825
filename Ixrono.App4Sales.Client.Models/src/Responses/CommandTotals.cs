/*
 * Optional subtotal, total and VAT amounts, together with their currency string.
 */
namespace Ixrono.App4Sales.Client.Models.Responses
{
    public class CommandTotals
    {
        public decimal? SubTotal { get; set; }
        public decimal? Total { get; set; }
        public decimal? Vat { get; set; }
        public string Currency { get; set; }
    }
}
