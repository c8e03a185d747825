using System;

namespace Ixrono.MvvmcrossEx.Core.Models
{
    /// <summary>
    /// The bytes of a download, or the error that stopped it.
    /// </summary>
    public class DownloadResult
    {
        public byte[] Result { get; set; }
        public Exception Error { get; set; }
    }
}
