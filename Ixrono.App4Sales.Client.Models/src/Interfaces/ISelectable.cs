namespace Ixrono.App4Sales.Client.Models.Interfaces
{
    /// <summary>
    /// Selection state for list items, settable so the UI can toggle it.
    /// </summary>
    public interface ISelectable
    {
        bool IsSelected { get; set; }
    }
}
