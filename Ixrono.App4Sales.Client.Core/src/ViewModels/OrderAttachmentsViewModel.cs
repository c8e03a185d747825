/*
 * Edits the attachments of the current order on a working copy. Init copies the order's list,
 * camera pictures and other attachments are appended to the copy, and deletions ask for
 * confirmation first. Done writes the copy back through the order service and closes the screen.
 * The back button asks before leaving and never writes the copy back.
 */
using System.Collections.Generic;
using Acr.UserDialogs;
using MvvmCross.ViewModels;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Utils;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core.Extensions;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class OrderAttachmentsViewModel : A4SViewModelBase
    {
        private List<Attachment> _attachments;
        public List<Attachment> Attachments
        {
            get => _attachments;
            set => SetProperty(() => Attachments, ref _attachments, value);
        }

        public void Init()
        {
            // Edits go into a copy of the order's list, or a new empty list when the order has
            // none, so a cancel leaves the order as it was.
            Attachments = new List<Attachment>(OrderService.Order.Attachments ?? new List<Attachment>());
        }

        public void Done()
        {
            OrderService.UpdateOrderAttachments(Attachments);
            NavigationService.Close(this);
        }

        public override async System.Threading.Tasks.Task<bool> OnBackPressed()
        {
            // The dialog is shown without waiting for the answer, and true is returned at once.
            // The screen closes only in the callback, when the user confirms.
            ShowConfirmDialog("CancelAttachments".Translate(), "Cancel".Translate(), async (obj) =>
            {
                if (obj)
                {
                    await NavigationService.Close(this);
                }
            }, "No".TranslateToUpper(), "Yes".TranslateToUpper());
            return true;
        }

        public void AddAttachment(Attachment attachment)
        {
            Attachments.Add(attachment);
            // List<T> does not notify bindings when it changes, so the property change is raised
            // by hand to refresh the view.
            RaisePropertyChanged(() => Attachments);
        }

        public void DeleteAttachment(Attachment attachment, System.Action<bool> callback)
        {
            ShowConfirmDialog("RemoveAttachmentMessage".Translate(), "DeleteTitle".Translate(), (obj) =>
            {
                if (obj)
                {
                    // No change notification is raised on removal. The caller learns the outcome
                    // through callback, which receives false when the user declines and true when
                    // the attachment was removed.
                    Attachments.Remove(attachment);
                }
                callback(obj);
            });

        }

        public async System.Threading.Tasks.Task OpenCameraPreview()
        {
            var result = await ShowViewModel<TakePictureViewModel, object, string>();
            // An empty or whitespace result adds nothing. Otherwise the returned string becomes
            // the new attachment's Base64 content.
            if (!string.IsNullOrWhiteSpace(result))
            {
                Attachments.Add(new Attachment(){ContentAsBase64 = result});
                RaisePropertyChanged(() => Attachments);
            }
        }
    }
}
