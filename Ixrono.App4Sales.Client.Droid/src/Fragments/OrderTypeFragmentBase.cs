using System;
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Java.Lang;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Adapters;
using Ixrono.App4Sales.Client.Droid.Handlers;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core;
using Ixrono.MvvmcrossEx.Core.Extensions;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Android.Support.V7.Widget;

namespace Ixrono.App4Sales.Client.Droid.Fragments
{
    /// <summary>
    /// Base for fragments that show order lines in a vertical RecyclerView; subclasses supply the
    /// layout id and implement Refresh to redraw from OrderLines.
    /// </summary>
    public abstract class OrderTypeFragmentBase<TViewModel, TAdapter> : MvxFragment<TViewModel>
        where TViewModel : OrderTypeViewModel
        where TAdapter : RecyclerView.Adapter
    {
        #region Class variables

        /// <summary>
        /// The id for the sales order layout
        /// </summary>
        private int _layoutId;

        /// <summary>
        /// The list of order lines to bind to
        /// </summary>
        List<OrderLine> _orderLines;

        #endregion

        #region MustOverride

        /// <summary>
        /// Refresh the orderline view
        /// </summary>
        protected abstract void Refresh();

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="layoutId">Sales order layout</param>
        protected OrderTypeFragmentBase(int layoutId)
        {
            // Inflated in OnCreateView, so the layout must contain a RecyclerView with id
            // OrderLinesRecyclerView or the layout manager call fails.
            _layoutId = layoutId;
        }

        #region Properties

        /// <summary>
        /// The layout containing the order lines
        /// </summary>
        protected RecyclerView OrderLinesLayout { get; set; }

        /// <summary>
        /// The adapter for the order line layout
        /// </summary>
        protected TAdapter Adapter { get; set; }

        /// <summary>
        /// Action mode handler
        /// </summary>
        public ActionModeHandler<OrderLine> ActionModeHandler { get; set; }

        /// <summary>
        /// All the current order lines
        /// </summary>
        public List<OrderLine> OrderLines
        {
            get
            {
                return _orderLines;
            }

            set
            {
                // Every assignment triggers Refresh, including the first one from the binding, so
                // Refresh must cope with a null list and with OrderLinesLayout being set.
                _orderLines = value;
                Refresh();
            }
        }

        #endregion

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            this.EnsureBindingContextIsSet();
            var view = this.BindingInflate(_layoutId, null);

            // Vertical, not reversed, so order lines appear top to bottom in list order.
            var linearLayoutManager = new LinearLayoutManager(Activity, LinearLayoutManager.Vertical, false);

            OrderLinesLayout = view.FindViewById<RecyclerView>(Resource.Id.OrderLinesRecyclerView);
            OrderLinesLayout.SetLayoutManager(linearLayoutManager);
            // A view made again for this fragment shows the adapter that it kept.
            if (Adapter != null)
                OrderLinesLayout.SetAdapter(Adapter);

            return view;
        }
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // Bindings are applied here rather than in OnCreateView so the view and
            // OrderLinesLayout exist before the first OrderLines value arrives and calls Refresh.
            var bindingSet = this.CreateBindingSet<OrderTypeFragmentBase<TViewModel, TAdapter>, TViewModel>();
            bindingSet.Bind(this).For(v => v.OrderLines).To(vm => vm.OrderLines);
            bindingSet.Apply();
        }
    }
}
