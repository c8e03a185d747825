namespace Ixrono.MvvmcrossEx.Models.Interfaces
{
    /// <summary>
    /// Something a label printer can print for an object.
    /// </summary>
    public interface IPrintable<TObject>
    {
    }
}
