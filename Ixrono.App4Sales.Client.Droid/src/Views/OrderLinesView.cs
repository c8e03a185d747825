/*
 * Shows the lines of an order by hosting a fragment, which is rebuilt each time the view model's
 * Source binding delivers an order.
 */
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using MvvmCross.Droid.Support.V4;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Core.ViewModels.Requests;
using Ixrono.App4Sales.Client.Droid.Controls;
using Ixrono.App4Sales.Client.Droid.Fragments;
using Ixrono.App4Sales.Client.Models;
using System;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity]
    public class OrderLinesView : ViewBase<OrderLinesView, OrderLinesViewModel, FlexibleDetailsViewModelRequest, bool>
    {

        private MvxFragment _fragment;
        private OrderEntity _source;

        /// <summary>
        /// Every assignment creates a new fragment and replaces the one in orderLinesContentFrame,
        /// even when the same order is assigned again.
        /// </summary>
        public OrderEntity Source {
            get
            {
                return _source;
            }
            set
            {
                _source = value;
                LoadFragment();
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            BindingSet.Bind(this).For(v => v.Source).To(vm => vm.Source);
        }

        public OrderLinesView() : base(Resource.Layout.order_lines)
        {
        }

        /// <summary>
        /// OrderSettings.UseMobileView chooses between the mobile fragment and the standard one.
        /// Both view models are built from the order's lines and headers. The transaction is
        /// finished with Commit, so the swap is queued rather than performed immediately.
        /// </summary>
        private void LoadFragment()
        {
            if (ViewModel.OrderSettings.UseMobileView)
            {
                _fragment = new OrderTypeMobileFragment();
                _fragment.ViewModel = new OrderTypeMobileViewModel(Source.OrderLines, Source.Headers, true);
               
            }
            else
            {
                _fragment = new OrderTypeFragment();
                _fragment.ViewModel = new OrderTypeViewModel(Source.OrderLines, Source.Headers, true);
            }
            Android.Support.V4.App.FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();
            transaction.Replace(Resource.Id.orderLinesContentFrame, _fragment);
            transaction.Commit();
            
        }
    }
}
