/*
 * Names the icons the client can request, with None as the default zero value. Members take
 * implicit sequential numbers, so inserting one renumbers every member after it.
 */
namespace Ixrono.App4Sales.Client.Models.Enums
{
    public enum A4SIcon
    {
        None,
        Home,
        Settings,
        Search,
        Order,
        Customers,
        Catalog,
        StoredOrders,
        Lookbook,
        Scan,
        History,
        AddCustomer,
        Locked,
        Unlocked,
        Menu,
        CarouselView,
        AddCircle,
        Barcode,
        LockOpen,
        Item,
        Calculator,
        Admin,
        Database,
        Tag,
        Cart,
        Quotation,
        ItemReference,
        RetailItems,
        Information,
        Role,
        Camera
    }
}
