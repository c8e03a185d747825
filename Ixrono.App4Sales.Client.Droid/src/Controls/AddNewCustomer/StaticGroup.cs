/*
 * Renders one group of the new-customer form. It inflates the chosen layout into itself, sets the
 * groupName label if present, then calls the virtual DrawGroup to fill the group table with one
 * layout per field. Because the call comes from the constructor, an override runs before the
 * subclass constructor body.
 */
using Android.Content;
using Android.Widget;
using MvvmCross;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Extensions;
using Ixrono.MvvmcrossEx.Core;
using System;
using static Android.Views.View;

namespace Ixrono.App4Sales.Client.Droid.Controls.AddNewCustomer
{
    public class StaticGroup : LinearLayout
    {
        private Android.Views.LayoutInflater _layoutInflater;

        protected NewCustomerGroupViewModel ViewModel { get; }

        public StaticGroup(NewCustomerGroupViewModel viewModel, int groupId, Context context, int resourceId = Resource.Layout.item_newcustomer_group) : base(context)
        {
            ViewModel = viewModel;
            _layoutInflater = (Android.Views.LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);

            _layoutInflater.Inflate(resourceId, this);
            var label = this.FindViewById<TextView>(Resource.Id.groupName);
            if (label != null) label.Text = ViewModel.Label;

            DrawGroup(groupId);
        }

        protected virtual void DrawGroup(int groupId)
        {
            try
            {
                var table = this.FindViewById<TableLayout>(Resource.Id.group);
                table.LayoutParameters = new TableLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.WrapContent);
                table.RemoveAllViews();
                // Tablets get two fields per row, phones one. The id passed to CreateLayout is the
                // field index plus groupId times ten, so group 2, field 3 gives 23.
                var isTablet = Mvx.IoCProvider.Resolve<IClientService>().IsTablet;

                if (isTablet && ViewModel.Fields.Count == 1)
                {
                    var tableRow = new TableRow(Context);
                    tableRow.AddView(ViewModel.Fields[0].CreateLayout(Context, _layoutInflater, 1 + (groupId * 10), true));
                    // A lone field on a tablet gets a dummy layout as its second cell; its own id
                    // is 1 + groupId * 10, e.g. 31 for group 3.
                    tableRow.AddView(Context.DummyLayout());
                    table.AddView(tableRow);
                }
                else
                {
                    for (int i = 0; i < ViewModel.Fields.Count;)
                    {
                        var tableRow = new TableRow(Context);

                        // Tablet trace with three fields: row one gets fields 0 and 1, row two
                        // gets field 2, and j = 1 only moves i past the end. The last argument is
                        // true for the first column.
                        for (int j = 0; j < (isTablet ? 2 : 1); j++)
                        {
                            if (i < ViewModel.Fields.Count)
                            {
                                tableRow.AddView(ViewModel.Fields[i].CreateLayout(Context, _layoutInflater, i + (groupId * 10), (j == 0)));
                            }

                            i++;
                        }

                        if (tableRow.ChildCount > 0)
                        {
                            table.AddView(tableRow);
                        }
                    }
                }

                table.StretchAllColumns = true;
            }
            catch (Exception) { }
        }
    }
}
