using Android.App;
using Android.Content;

namespace Ixrono.MvvmcrossEx.Plugins.Droid
{
    /// <summary>
    /// Opens a file in the device's viewer app for its type.
    /// </summary>
    public class FileViewerPlugin : IFileViewerPlugin
    {
        public string ProviderName { get; set; }

        public void Open(string path, string extension)
        {
            var mimeType = extension?.ToLowerInvariant() == ".pdf" ? "application/pdf" : "*/*";
            Application.Context.StartActivity(new Intent(Intent.ActionView).SetData(Android.Net.Uri.FromFile(new Java.IO.File(path))).SetType(mimeType));
        }
    }
}
