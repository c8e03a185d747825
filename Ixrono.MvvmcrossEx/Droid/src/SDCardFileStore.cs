using MvvmCross.Plugin.File;

namespace Ixrono.MvvmcrossEx.Plugins.Droid
{
    /// <summary>
    /// The app's files on the device's shared storage.
    /// </summary>
    public class SDCardFileStore : MvxIoFileStoreBase
    {
        public SDCardFileStore() : base(Android.OS.Environment.ExternalStorageDirectory.Path)
        {
        }
    }
}
