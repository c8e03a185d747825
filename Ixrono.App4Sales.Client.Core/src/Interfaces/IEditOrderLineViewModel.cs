/*
 * The members a view model must offer to edit an order line before Add commits it: price,
 * discount, instruction and delivery date.
 */
using System;
using System.Threading.Tasks;

namespace Ixrono.App4Sales.Client.Core.Interfaces
{
    public interface IEditOrderLineViewModel
    {
        decimal PriceReadOnly { get; }
        decimal? DisplayPrice { get; set; }
        decimal? Discount { get; set; }
        string Instruction { get; }
        DateTime? DeliveryDate { get; set; }
        Task Add();
    }
}
