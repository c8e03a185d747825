namespace Ixrono.App4Sales.Client.Models.Interfaces
{
    /// <summary>
    /// A file carried as text in Content rather than as raw bytes.
    /// </summary>
    public interface IBase64File
    {
        // ReSharper disable once UnusedMemberInSuper.Global
        string Extension { get; }
        // ReSharper disable once UnusedMemberInSuper.Global
        string UniqueId { get; }
        /// <summary>
        /// The only settable member, so content can be filled in or cleared after the file is
        /// created.
        /// </summary>
        string Content { get; set; }
    }
}
