namespace Ixrono.App4Sales.Client.Models.Requests
{
    /// <summary>
    /// Where a line price came from. Unknown is 0 and is the default.
    /// </summary>
    public enum PriceSourceFromApp
    {
        Unknown,
        Portal,
        ManualEntry,
        CustomerPrice,
        Manual,
        PriceList,
        System
    }
}
