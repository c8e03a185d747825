/*
 * Severity of a Log entry; Debug is 0, Error is 1 and Info is 2.
 */
namespace Ixrono.App4Sales.Client.Models
{
    public enum LogLevel
    {
        Debug,
        Error,
        Info
    }
}
