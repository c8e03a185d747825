/*
 * Shows details of an entity cached under the request's SourceId. Prepare reads a CommandResponse
 * from MemoryCache and exposes its fields and attachments. A single attachment is written to a
 * temporary file and opened in the resolved file viewer plugin. Any other count of attachments,
 * including zero, is passed on to AttachmentListViewModel.
 */
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Core.ViewModels.Requests;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Responses;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Ixrono.MvvmcrossEx.Core.Utils;
using Ixrono.MvvmcrossEx.Models;
using Ixrono.MvvmcrossEx.Plugins;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class EntityDetailsViewModel : A4SViewModelBase<FlexibleDetailsViewModelRequest>
    {
        private Dictionary<string, string> _fields;
        private List<Attachment> _attachments;

        public Dictionary<string, string> Fields { get => _fields; set => SetProperty(ref _fields, value); }
        /// <summary>
        /// AttachmentsLabel depends on this list, so it is refreshed on every assignment.
        /// </summary>
        public List<Attachment> Attachments { get => _attachments; set { SetProperty(ref _attachments, value); RaisePropertyChanged(()=>AttachmentsLabel); } }
        /// <summary>
        /// Exactly one attachment shows its description; any other count, including zero, shows the
        /// count.
        /// </summary>
        public string AttachmentsLabel
        {
            get
            {
                // Attachments must not be null here; Prepare ensures this by substituting an empty
                // list.
                if (Attachments.Count != 1)
                    return $"{"Attachments".Translate()} ({Attachments.Count})";
                return Attachments[0].Description??"";
            }
        }

        public override void Prepare(FlexibleDetailsViewModelRequest parameter)
        {
            Title = parameter.Title;
            // A missing cache entry leaves Fields null and no attachments.
            var item = MemoryCache.Retrieve<CommandResponse>(parameter.SourceId);
            Fields = item?.Fields;
            Attachments = item?.Attachments ?? new List<Attachment>();
        }

        public async Task OpenAttachmentList()
        {
            if(Attachments.Count==1)
            {
                var item = Attachments[0];
                // An empty or whitespace file name means the temporary file could not be made, so
                // an error is shown and nothing opens.
                var filename = await item.CreateTempFile();
                if(string.IsNullOrWhiteSpace(filename))
                {
                    ShowError("CouldNotOpenAttachment".Translate());
                    return;
                }

                var viewer = Mvx.IoCProvider.Resolve<IFileViewerPlugin>();
                // The extension of the attachment's own file name tells the viewer the file type.
                viewer.Open(filename, Path.GetExtension(item.FileName));
                return;
            }
            // Zero or several attachments go to the list view, so an empty list still navigates.
            await this.ShowViewModel<AttachmentListViewModel, List<Attachment>>(Attachments);
        }

    }
}
