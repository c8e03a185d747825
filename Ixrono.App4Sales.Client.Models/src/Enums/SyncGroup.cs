/*
 * Groups numbered 0 to 5, with None as the unset default.
 */
namespace Ixrono.App4Sales.Client.Models.Enums
{
    public enum SyncGroup
    {
        None,
        Items,
        Customers,
        Dashboards,
        ItemPictures,
        MoodPictures
    }
}
