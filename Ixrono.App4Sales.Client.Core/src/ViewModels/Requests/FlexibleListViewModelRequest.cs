using Ixrono.App4Sales.Client.Models.Enums;

namespace Ixrono.App4Sales.Client.Core.ViewModels.Requests
{
    /// <summary>
    /// A flexible list: its layout, the MemoryCache key of its command response and a message shown
    /// in place of data.
    /// </summary>
    public class FlexibleListViewModelRequest
    {
        public FlexibleListViewModelRequest(FlexibleLayout layout, string sourceId, string message, string title = null, string titleParameter = null)
        {
            Layout = layout;
            SourceId = sourceId;
            Message = message;
            Title = title;
            TitleParameter = titleParameter;
        }

        public FlexibleLayout Layout { get; set; }
        public string SourceId { get; set; }
        public string Message { get; set; }
        public string Title { get; set; }
        public string TitleParameter { get; set; }
    }
}
