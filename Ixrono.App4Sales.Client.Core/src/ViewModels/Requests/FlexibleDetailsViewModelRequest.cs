namespace Ixrono.App4Sales.Client.Core.ViewModels.Requests
{
    /// <summary>
    /// A details screen: the MemoryCache key of what it shows, and its title.
    /// </summary>
    public class FlexibleDetailsViewModelRequest
    {
        public FlexibleDetailsViewModelRequest(string sourceId, string title)
        {
            SourceId = sourceId;
            Title = title;
        }

        public string SourceId { get; set; }
        public string Title { get; set; }
    }
}
