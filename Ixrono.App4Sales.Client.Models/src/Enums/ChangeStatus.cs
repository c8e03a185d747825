/*
 * Bit flags that combine with bitwise OR, e.g. ManualChanged | QuantityChanged is 0x03. None (0)
 * is the empty set, so HasFlag(None) is always true.
 */
using System;

namespace Ixrono.App4Sales.Client.Models.Enums
{
    [Flags]
    public enum ChangeStatus
    {
        None                                = 0x00,
        ManualChanged                       = 0x01,
        QuantityChanged                     = 0x02,
        Added                               = 0x04,
        ManualPrice                         = 0x08,
        ItemQuantity                        = 0x10,
        ManualPricesUpdated                 = 0x20,
        OrderLineChanged                    = 0x40,
        PriceFromOnline                     = 0x80,
        PriceListChanged                    = 0x100,
        ChangedItemInventoryPickingAllocationProposal = 0x200,
        /// <summary>
        /// FromBackoffice sits at bit 15, leaving bits 10 to 14 unused.
        /// </summary>
        FromBackoffice                      = 0x8000
    }
}
