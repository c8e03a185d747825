/*
 * Holds one group of fields on the new-customer form for a collapsible list. It keeps the group
 * definition, its translated heading, the group's field view models and an expanded flag.
 * ExpandCollapse flips that flag, and each setter raises a change notification so bound views
 * refresh.
 */
using System.Collections.Generic;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Ixrono.MvvmcrossEx.Models;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Core.Utils;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class NewCustomerGroupViewModel : NotifyPropertyChanged
    {
       
        NewCustomerGroup _groupDefinition;

        public NewCustomerGroup GroupDefinition
        {
            get { return _groupDefinition; }
            set { SetProperty(() => GroupDefinition, ref _groupDefinition, value); }
        }

        public string Label
        {
            get
            {
                // The placeholder name "[~AvailableFields~]" gets the translated "NewCustomer"
                // heading, and any other name is translated as it stands. GroupDefinition must be
                // set before Label is read, because a null definition throws here.
                return GroupDefinition.DisplayName.IsEquals("[~AvailableFields~]")
                    ? "NewCustomer".Translate()
                    : GroupDefinition.DisplayName.Translate();
            }
        }

        bool _expanded;

        public bool Expanded
        {
            get { return _expanded; }
            set { SetProperty(() => Expanded, ref _expanded, value); }
        }


        List<NewCustomerFieldViewModel> _fields;
        public List<NewCustomerFieldViewModel> Fields
        {
            get { return _fields; }
            set { SetProperty(() => Fields, ref _fields, value); }
        }


        public void ExpandCollapse()
        {
            Expanded = !Expanded;
        }
    }

}
