/*
 * Shows a list whose item template depends on the FlexibleLayout value, which is bound from the
 * view model's Layout. A divider separates the rows, and this step is skipped when the layout has
 * no source list.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Core.ViewModels.Requests;
using Ixrono.App4Sales.Client.Droid.Controls;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Enums;
using static Android.Views.ViewGroup;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity()]
    public class FlexibleListView : ViewBase<FlexibleListView, FlexibleListViewModel, FlexibleListViewModelRequest, bool>
    {
        private MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerView _sourceList;
        private FlexibleLayout _flexibleLayout;

        public FlexibleListView() : base(Resource.Layout.flexible_list)
        {
        }

        /// <summary>
        /// The ListView value keeps the template that the layout file provides. Every other value
        /// reloads the template and the items through LoadFlexibleLayout.
        /// </summary>
        public FlexibleLayout FlexibleLayout
        {
            get
            {
                return _flexibleLayout;
            }

            set
            {
                _flexibleLayout = value;
                if (_flexibleLayout != FlexibleLayout.ListView)
                {
                    LoadFlexibleLayout();
                }
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            _sourceList = FindViewById<MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerView>(Resource.Id.sourceList);
            _sourceList?.AddItemDecoration(new RecyclerViewDivider(this));
            BindingSet.Bind(this).For(v => v.FlexibleLayout).To(vm => vm.Layout);
        }

        /// <summary>
        /// TwoColumns and PictureGrid share the image grid template; every other layout gets the
        /// text grid template. The template is set before ItemsSource. The items are read from
        /// ViewModel.Source at this moment and are not bound.
        /// </summary>
        protected void LoadFlexibleLayout()
        {
            
            switch (FlexibleLayout)
            {
                case FlexibleLayout.TwoColumns:
                case FlexibleLayout.PictureGrid:
                    _sourceList.ItemTemplateId = Resource.Layout.flexible_list_item_grid_image;
                    break;
                default:
                    _sourceList.ItemTemplateId = Resource.Layout.flexible_list_item_grid_text;
                    break;
            }
            
            _sourceList.ItemsSource = ViewModel.Source;
        }
    }
}
