/*
 * Exposes one read-only UniqueId string for implementers to supply.
 */
namespace Ixrono.App4Sales.Client.Models.Interfaces
{
    public interface IIdentifier
    {
        string UniqueId { get; }
    }
}
