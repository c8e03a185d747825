/*
 * An attribute that tags a property with a mapping Id, as Address does with "Iso2".
 */
using System;

namespace Ixrono.App4Sales.Client.Models.Attributes
{
    public class MappingFieldAttribute : Attribute
    {
        public string Id { get; set; }
    }
}
