/*
 * The slim customer record used in batches, with code, name, contact and address strings, and the
 * Index that IBatchIndex requires. Latitude and Longitude are nullable, so a customer may have no
 * position.
 */
using System;
using Ixrono.MvvmcrossEx.Interfaces;
using Ixrono.App4Sales.Client.Models.Attributes;

namespace Ixrono.App4Sales.Client.Models
{
    public class CustomerLite : IBatchIndex
    {
        public Guid CustomerGuid { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public int Index { get; set; }
        public string Code { get; set; }
        public string ContactFullName { get; set; }
        public string DeliveryAddress { get; set; }
        /// <summary>
        /// Mapped under the id "CustomerName".
        /// </summary>
        [MappingField(Id = "CustomerName")]
        public string Name { get; set; }
        public string VisitAddress { get; set; }
    }
}
