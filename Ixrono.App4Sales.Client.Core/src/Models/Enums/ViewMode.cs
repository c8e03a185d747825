namespace Ixrono.App4Sales.Client.Core.Models.Enums
{
    /// <summary>
    /// How the catalog shows its items.
    /// </summary>
    public enum ViewMode
    {
        Grid,
        List
    }
}
