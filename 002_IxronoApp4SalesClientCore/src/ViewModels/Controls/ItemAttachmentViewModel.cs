using Ixrono.App4Sales.Client.Models;

namespace Ixrono.App4Sales.Client.Core.ViewModels.Controls
{
    /// <summary>
    /// One attachment of the item on screen.
    /// </summary>
    public class ItemAttachmentViewModel
    {
        public ItemAttachmentViewModel(ItemAttachment itemAttachment)
        {
            ItemAttachment = itemAttachment;
        }

        public ItemAttachment ItemAttachment { get; }
    }
}
