/*
 * Layout choices numbered 0 to 20 in declaration order, with None as the default. Names keep their
 * exact spelling, underscores included, so Enum.Parse needs the exact text.
 */
namespace Ixrono.App4Sales.Client.Models.Enums
{


    public enum FlexibleLayout
    {
        None,
        HistoryCustomers,
        History,
        OfflineHistoryCustomers,
        OfflineHistory,
        HistoryLines,
        EntityDetails,
        CustomList,
        InvoiceHistory,
        InvoiceLines,
        DocumentHistoryLines,
        Entity,
        Form,
        List,
        OfflineOrder,
        HistoryByCustomer,
        Generic_History_of_customer,
        SingleOrderNoLines,
        ListView,
        TwoColumns,
        PictureGrid
    }
}
