using System;
using System.IO;
using System.Threading.Tasks;
using MvvmCross;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Plugins;

namespace Ixrono.App4Sales.Client.Core.ViewModels.Controls
{
    /// <summary>
    /// One attachment of the item on screen: its name, and Open, which downloads it and shows it in the
    /// platform file viewer.
    /// </summary>
    public class ItemAttachmentViewModel
    {
        public ItemAttachmentViewModel(ItemAttachment itemAttachment)
        {
            ItemAttachment = itemAttachment;
        }

        public ItemAttachment ItemAttachment { get; }

        public string Name => ItemAttachment.Values;

        public async Task Open()
        {
            var content = await Mvx.IoCProvider.Resolve<IItemService>().DownloadItemAttachment(ItemAttachment);
            var path = await new Attachment { FileName = Name, ContentAsBase64 = content == null ? null : Convert.ToBase64String(content) }.CreateTempFile();
            Mvx.IoCProvider.Resolve<IFileViewerPlugin>().Open(path, Path.GetExtension(Name));
        }
    }
}
