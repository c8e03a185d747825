/*
 * Opens a file given its path and a separately supplied extension, with a settable ProviderName.
 */
namespace Ixrono.MvvmcrossEx.Plugins
{
    public interface IFileViewerPlugin
    {
        string ProviderName { get; set; }

        void Open(string path, string extension);
    }
}
