/*
 * An item classification with its integer Id, translated descriptions and allowed values;
 * ItemClassLite holds an integer ItemClass that can match this Id.
 */
using System.Collections.Generic;
using Ixrono.App4Sales.Client.Models.Interfaces;

namespace Ixrono.App4Sales.Client.Models
{
    public class ItemClass : IIdentifier
    {
        public List<ItemClassValue> ItemClassValues { get; set; }
        public List<Translation> Descriptions { get; set; }
        public int Id { get; set; }
        public string Description { get; set; }
        public string UniqueId { get; set; }
    }
}
