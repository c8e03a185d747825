/*
 * Display modes numbered 0 to 2; Tiles is the default zero value.
 */
namespace Ixrono.App4Sales.Client.Models.Enums
{
    public enum ViewMode
    {
        Tiles,
        LargeTiles,
        Listview
    }
}
