/*
 * A class id with its chosen values. Value starts as an empty list, not null, unless it is
 * reassigned.
 */
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Models
{
    public class ItemClassLite
    {
        public List<string> Value { get; set; } = new List<string>();
        public int ItemClass { get; set; }
    }
}
