/*
 * A display name with its value, both kept as strings.
 */
namespace Ixrono.App4Sales.Client.Models
{
    public class Year
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
