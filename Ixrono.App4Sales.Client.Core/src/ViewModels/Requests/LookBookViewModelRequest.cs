/*
 * Bundles an edition id with a flag that says whether the look book view should refresh; both are
 * set in the constructor.
 */
namespace Ixrono.App4Sales.Client.Core.ViewModels.Requests
{
    public class LookBookViewModelRequest
    {
        public LookBookViewModelRequest(int editionId, bool shouldRefresh)
        {
            EditionId = editionId;
            ShouldRefresh = shouldRefresh;
        }

        public int EditionId { get; set; }
        public bool ShouldRefresh { get; set; }
    }
}
