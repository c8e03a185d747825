/*
 * A named sort choice with a value, a selected flag and a direction; Ascending holds a
 * SortDirection, not a bool.
 */
using Ixrono.App4Sales.Client.Models.Enums;

namespace Ixrono.App4Sales.Client.Models
{
    public class SortOption
    {
        public SortDirection Ascending { get; set; }
        public bool Selected { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
