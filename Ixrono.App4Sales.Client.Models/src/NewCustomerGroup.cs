/*
 * A named group of new customer fields, ordered by Sequence and optionally collapsable.
 */
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Models
{
    public class NewCustomerGroup
    {
        public List<NewCustomerField> Fields { get; set; }
        public bool IsCollapsable { get; set; }
        public int Sequence { get; set; }
        public string DisplayName { get; set; }
    }
}
