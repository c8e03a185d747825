/*
 * A month as a display name paired with a string value.
 */
namespace Ixrono.App4Sales.Client.Models
{
    public class Month
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
