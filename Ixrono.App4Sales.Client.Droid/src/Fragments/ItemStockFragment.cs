/*
 * Fragment for the stock tab that shows the parent view model's stock values and next delivery
 * dates. Bindings made in OnActivityCreated set the two properties. Each setter stores its list
 * and rebuilds its table in the activity, through CreateStockInformation or
 * CreateNextDeliveryDates.
 */
using System.Collections.Generic;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Extensions;
using Ixrono.App4Sales.Client.Models;

namespace Ixrono.App4Sales.Client.Droid.Fragments
{
    public class ItemStockFragment : MvxFragment<ItemStockScanViewModel>
    {
        #region Variables

        /// <summary>
        /// Holds the stock information
        /// </summary>
        List<StockValue> _stockInformation;

        /// <summary>
        /// Holds the next deleveries
        /// </summary>
        List<OptKvp<string, string>> _deliveryDates;

        #endregion

        #region Properties

        public List<StockValue> StockInformation
        {
            get { return _stockInformation; }
            set
            {
                _stockInformation = value;
                // A value arriving while the fragment is detached is shown by the binding made
                // when it is attached again.
                Activity?.CreateStockInformation(value);
            }
        }

        public List<OptKvp<string, string>> DeliveryDates
        {
            get { return _deliveryDates; }
            set
            {
                _deliveryDates = value;
                // As with StockInformation, null clears the delivery-dates table, and nothing is
                // drawn while no activity is attached.
                Activity?.CreateNextDeliveryDates(value);
            }
        }

        #endregion

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The binding context is set up before inflating, so the layout's bindings resolve
            // against this fragment's view model.
            this.EnsureBindingContextIsSet();

            return this.BindingInflate(Resource.Layout.fragment_item_detail_stock, null);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            var bindingSet = this.CreateBindingSet<ItemStockFragment, ItemDetailsScanViewModel>();
            // Both bindings belong to one set and take effect together when Apply runs, and each
            // then calls its setter with the parent's current value.
            bindingSet.Bind(this).For(v => v.StockInformation).To(vm => vm.Parent.StockInformation);
            bindingSet.Bind(this).For(v => v.DeliveryDates).To(vm => vm.Parent.DeliveryDates);

            bindingSet.Apply();
        }

    }
}
