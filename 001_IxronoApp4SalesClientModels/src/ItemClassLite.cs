using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Models
{
    public class ItemClassLite
    {
        public List<string> Value { get; set; }
        public int ItemClass { get; set; }
    }
}
