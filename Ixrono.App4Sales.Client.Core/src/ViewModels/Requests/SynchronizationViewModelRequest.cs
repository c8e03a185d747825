namespace Ixrono.App4Sales.Client.Core.ViewModels.Requests
{
    /// <summary>
    /// How to synchronise: everything or only the changes, whether the client data is updated, and
    /// whether the administration was just connected.
    /// </summary>
    public class SynchronizationViewModelRequest
    {
        public SynchronizationViewModelRequest(bool fullUpdate, bool updateClient, bool justConnected)
        {
            FullUpdate = fullUpdate;
            UpdateClient = updateClient;
            JustConnected = justConnected;
        }

        public bool FullUpdate { get; set; }
        public bool UpdateClient { get; set; }
        public bool JustConnected { get; set; }
    }
}
