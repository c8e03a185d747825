/*
 * Shows the attachments handed over at navigation and opens one at a time. Each attachment is
 * written to a temporary file, and the path goes to the platform file viewer.
 */
using MvvmCross;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Ixrono.MvvmcrossEx.Models;
using Ixrono.MvvmcrossEx.Plugins;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class AttachmentListViewModel : A4SViewModelBase<List<Attachment>>
    {
        private List<Attachment> _attachments;
        public List<Attachment> Attachments
        {
            get { return _attachments; }
            set { SetProperty(ref _attachments, value); }
        }

        public override void Prepare(List<Attachment> parameter)
        {
            Attachments = parameter;
        }

        public async Task OpenAttachment(Attachment attachment)
        {
            var path = await attachment.CreateTempFile();
            // A blank path means the temporary file could not be created, so an error is shown and
            // no viewer is opened.
            if (string.IsNullOrWhiteSpace(path))
            {
                ShowError("CouldNotOpenAttachment".Translate());
                return;
            }

            // The viewer plugin is resolved from the IoC container on each call. The extension
            // comes from the attachment's own file name, not from the temporary path.
            Mvx.IoCProvider.Resolve<IFileViewerPlugin>().Open(path, Path.GetExtension(attachment.FileName));
        }

        public void Close()
        {
            // The close task is not awaited.
            NavigationService.Close(this);
        }
    }
}
