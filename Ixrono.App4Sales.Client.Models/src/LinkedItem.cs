/*
 * Points to an item by its code alone, as a mood picture's link.
 */
namespace Ixrono.App4Sales.Client.Models
{
    public class LinkedItem
    {
        public string ItemCode { get; set; }
    }
}
