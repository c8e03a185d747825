/*
 * Values 0 to 5; Stored aliases Incomplete, and SendToBackoffice and OrdersSend alias Sent.
 */
namespace Ixrono.App4Sales.Client.Models.Enums
{
    public enum OrderStatus
    {
        Completed,
        Incomplete,
        Deleted,
        Sent,
        WorkingCopy,
        Backup,
        Stored = Incomplete,
        SendToBackoffice = Sent,
        OrdersSend = Sent
    }
}
