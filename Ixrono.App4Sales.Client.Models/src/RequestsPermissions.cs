namespace Ixrono.App4Sales.Client.Models
{
    /// <summary>
    /// Request codes of the permissions the app asks for.
    /// </summary>
    public enum RequestsPermissions
    {
        LocationInfo = 1
    }
}
