/*
 * Platform kinds numbered 0 to 3; Unknown is the unset default.
 */
namespace Ixrono.App4Sales.Client.Models.Enums
{
    public enum Platform
    {
        Unknown,
        IOS,
        Android,
        Windows
    }
}
