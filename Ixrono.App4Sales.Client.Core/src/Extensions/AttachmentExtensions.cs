/*
 * Writes a base64 attachment to the storage service's "temp" folder and returns where it landed.
 * The file name is split into a document id and an extension, and the same three values are used
 * to store the file and then to build its path.
 */
using Ixrono.App4Sales.Client.Core.Interfaces;
using MvvmCross;
using Ixrono.App4Sales.Client.Models;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Ixrono.App4Sales.Client.Core.Extensions
{
    public static class AttachmentExtensions
    {
        /// <summary>
        /// Stores the attachment to some temp folder and returns the full path
        /// </summary>
        /// <returns>The temp file.</returns>
        /// <param name="attachment">Attachment.</param>
        public static async Task<string> CreateTempFile(this Attachment attachment)
        {
            // Missing or whitespace-only content returns null and writes no file.
            if (string.IsNullOrWhiteSpace(attachment.ContentAsBase64))
                return null;

            var storage = Mvx.IoCProvider.Resolve<IStorageService>();
            string extension = Path.GetExtension(attachment.FileName);
            // For example, "offer.pdf" gives the document id "offer" and the extension ".pdf".
            string documentId = Path.GetFileNameWithoutExtension(attachment.FileName);

            // Content that is not valid base64 makes Convert.FromBase64String throw, and the
            // exception goes to the caller.
            await storage.StoreFileAsync("temp", documentId, Convert.FromBase64String(attachment.ContentAsBase64), extension);
            return storage.GetFilePath("temp", documentId, extension);
        }
    }
}
