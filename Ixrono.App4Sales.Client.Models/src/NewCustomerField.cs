/*
 * Describes one field of the new customer form: its type, entity, display name, default value,
 * whether it is mandatory, and its sequence and visibility in the app.
 */
using System;
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Models
{
    public class NewCustomerField
    {
        public Guid? CustomFieldId { get; set; }
        public List<CustomDropdownValue> DropdownValues { get; set; }
        /// <summary>
        /// MemberwiseClone copies values and references, so the copy shares the DropdownValues list
        /// with the original.
        /// </summary>
        public NewCustomerField ShallowCopy()
        {
            return (NewCustomerField)MemberwiseClone();
        }

        public bool Mandatory { get; set; }
        public bool VisibleApp4Sales { get; set; }
        public int App4SalesSequence { get; set; }
        public string DefaultValue { get; set; }
        public string DisplayName { get; set; }
        public string EntityType { get; set; }
        public string FieldType { get; set; }
        public string UniqueName { get; set; }
        public string ValueToBackoffice { get; set; }
    }
}
