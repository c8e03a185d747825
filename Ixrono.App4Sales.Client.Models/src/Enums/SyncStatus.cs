/*
 * States numbered 0 to 7; NotStarted is 0, the value of an unset field.
 */
namespace Ixrono.App4Sales.Client.Models.Enums
{
    public enum SyncStatus
    {
        NotStarted,
        Skipped,
        Running,
        Done,
        Saving,
        InProgress,
        Finished,
        NotActivated
    }
}
