/*
 * Extends StaticGroup with a header that toggles the group's table. Clicking the groupLabel view
 * flips the view model's expanded state, and then the arrow image and the table's visibility are
 * updated to match.
 */
using Android.Content;
using Android.Widget;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Handlers;

namespace Ixrono.App4Sales.Client.Droid.Controls.AddNewCustomer
{
    public class CollapsableGroup : StaticGroup
    {
        private TableLayout _collapsableGroup;
        private ImageView _expandCollapseImage;

        public CollapsableGroup(NewCustomerGroupViewModel viewModel, int groupId, Context context) : base(viewModel, groupId, context, Resource.Layout.item_newcustomer_groupcollapsable) { }

        /// <summary>
        /// Runs from the StaticGroup constructor, so the two view fields are assigned here rather
        /// than in this class's constructor. The base call then fills the table rows.
        /// </summary>
        protected override void DrawGroup(int groupId)
        {
            _collapsableGroup = this.FindViewById<TableLayout>(Resource.Id.group);
            _expandCollapseImage = this.FindViewById<ImageView>(Resource.Id.expandCollapseImage);

            SetVisibility();

            this.FindViewById<LinearLayout>(Resource.Id.groupLabel).Click += (s, e) =>
            {
                // Toggle first so that SetVisibility reads the new Expanded value.
                ViewModel.ExpandCollapse();
                SetVisibility();
            };

            base.DrawGroup(groupId);
        }

        private void SetVisibility()
        {
            _expandCollapseImage.SetImageResource(ViewModel.Expanded ? Resource.Drawable.baseline_keyboard_arrow_up_white_18pt : Resource.Drawable.baseline_keyboard_arrow_down_white_18pt);
            _collapsableGroup.Visibility = ViewModel.Expanded ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
        }
    }
}
