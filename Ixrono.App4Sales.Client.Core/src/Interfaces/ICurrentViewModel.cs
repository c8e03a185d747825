/*
 * Gives access to the menu view model that is currently active.
 */
namespace Ixrono.App4Sales.Client.Core.Interfaces
{
    public interface ICurrentViewModel
    {
        IMenuViewModel CurrentViewModel { get; }
    }
}
