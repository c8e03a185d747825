/*
 * Fragment for the scan tab of item details that copies the parent view model's free fields into
 * the activity's free-field table. The binding made in OnActivityCreated sets FreeFields, whose
 * setter rebuilds the table with CreateFreeFields.
 */
using Android.OS;
using Android.Support.V4.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Controls;
using Ixrono.App4Sales.Client.Droid.Extensions;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core.Extensions;

namespace Ixrono.App4Sales.Client.Droid.Fragments
{
    public class ItemDetailsScanFragment
        : MvxFragment<ItemDetailsScanViewModel>
    {
        #region Variables

        /// <summary>
        /// Holds the free fields
        /// </summary>
        FreeFields _freeFields;

        #endregion

        #region Properties

        public FreeFields FreeFields
        {
            get { return _freeFields; }
            set
            {
                _freeFields = value;
                // The table is looked up in the activity, not in this fragment's view, so a value
                // set while no activity is attached is only stored.
                if (Activity != null)
                {
                    Activity.CreateFreeFields(value);
                }
            }
        }

        #endregion

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The binding context must exist before BindingInflate, and the null parent means the
            // inflated view is not attached here.
            this.EnsureBindingContextIsSet();

            return this.BindingInflate(Resource.Layout.fragment_item_detail_scan, null);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            var bindingSet = this.CreateBindingSet<ItemDetailsScanFragment, ItemDetailsScanViewModel>();
            // Binding after the activity is created means the inflated table can already be found
            // when the first value arrives.
            bindingSet.Bind(this).For(v => v.FreeFields).To(vm => vm.Parent.FreeFields);
            bindingSet.Apply();
        }
    }
}
