namespace Ixrono.App4Sales.Client.Models
{
    public class Dashboard
    {
    }
}
