/*
 * Describes one order line for callers that only read it. Every member is get-only except
 * LineNumber and CurrencySymbol, so numbering and currency can be set through the interface while
 * amounts and quantities cannot.
 */
using System;
using Ixrono.App4Sales.Client.Models.Enums;

namespace Ixrono.App4Sales.Client.Models.Interfaces
{
    public interface IOrderLine
    {
        Guid Id { get; }

        ItemBase Item { get; }
        int LineNumber { get; set; }
        /// <summary>
        /// CalculatedDiscount, CustomPrice and CustomDiscount are nullable, unlike the other
        /// decimal amounts. Lifted arithmetic on a null one yields null, e.g. null + 5 is null.
        /// </summary>
        decimal? CalculatedDiscount { get; }

        decimal Quantity { get; }

        decimal? CustomPrice { get; }
        decimal? CustomDiscount { get; }

        ChangeStatus ChangeStatus { get; }
        decimal CustomerPrice { get; }
        decimal CustomerPriceWithoutDiscount { get; }
        decimal CustomerDiscount { get; }
        decimal LinePrice { get; }
        decimal LineDiscount { get; }
        decimal Price { get; }
        decimal Total { get; }
        string Instruction { get; }
        string Description { get; }
        string PictureId { get; }
        string EanCode { get; }
        string ItemCode { get; }
        string DisplayPrice { get; }
        string DisplayTotal { get; }
        string DisplayCustomerPriceWithoutDiscount { get; }
        string DisplayQuantity { get; }
        string CurrencySymbol { get; set; }
    }
}
