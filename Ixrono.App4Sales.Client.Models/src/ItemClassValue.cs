/*
 * One allowed value of an item class, with translated descriptions.
 */
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Models
{
    public class ItemClassValue
    {
        public List<Translation> Descriptions { get; set; }
        public string Value { get; set; }
    }
}
