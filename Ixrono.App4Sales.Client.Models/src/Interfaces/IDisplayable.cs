/*
 * Exposes one read-only Name; implementers need supply only a getter.
 */
namespace Ixrono.App4Sales.Client.Models.Interfaces
{
    public interface IDisplayable
    {
        string Name { get; }
    }
}
