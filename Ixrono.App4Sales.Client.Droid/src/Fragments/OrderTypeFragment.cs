/*
 * Shows order lines as a table with a header row. Refresh adjusts header widths and redraws the
 * header labels. It then creates the recycler adapter on first use, or gives it the current lines
 * on later calls, and finally redraws row backgrounds and finishes the action mode.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Ixrono.App4Sales.Client.Droid.Extensions;
using System.Collections.Generic;
using System.Linq;
using Ixrono.App4Sales.Client.Droid.Adapters;

namespace Ixrono.App4Sales.Client.Droid.Fragments
{
    public class OrderTypeFragment : OrderTypeFragmentBase<OrderTypeViewModel, OrderRowRecyclerAdapter>
    {
        public OrderTypeFragment() : base(Resource.Layout.frag_cataloglines) { }

        protected override void Refresh()
        {
            if (ViewModel != null)
            {
                var headers = ViewModel.Headers;

                // When every header has a width, the ItemCode header's width is cleared so that at
                // least one column has none.
                if (!headers.Any(x => !x.Width.HasValue))
                {
                    var header = headers.FirstOrDefault(x => x.Name.IsEquals("ItemCode"));

                    if (header != null)
                        header.Width = null;
                }

                DrawHeaders(headers);

                if (ViewModel != null && Adapter == null)
                {
                    // The adapter is built once with these headers; later refreshes only swap its
                    // source.
                    Adapter = new OrderRowRecyclerAdapter(OrderLines, headers, ViewModel, ActionModeHandler);
                    OrderLinesLayout.SetAdapter(Adapter);
                }
                else
                {
                    Adapter.SetSource(OrderLines);
                }

                Adapter.RedrawBackground();
                ActionModeHandler.Finish(true);
            }
        }

        private void DrawHeaders(List<OrderHeader> headers)
        {
            int i = 0;

            var headerTable = View.FindViewById<TableLayout>(Resource.Id.header);
            var headerRow = View.FindViewById<TableRow>(Resource.Id.headerRow);
            headerRow.RemoveAllViews();

            // Headers whose name was already drawn are skipped. Names A, B, A, C give labels A, B,
            // C at positions 0, 1, 2, because i counts only the labels added.
            var addedHeaders = new List<string>();

            foreach (var header in headers)
            {
                if (!addedHeaders.Contains(header.Name))
                {
                    addedHeaders.Add(header.Name);
                    var label = (TextView)View.Inflate(View.Context, Resource.Layout.label_header, null);

                    if (label != null)
                    {
                        label.SetWidth(headerTable, header, 36, i);
                        // A header with NameVisible false keeps its column but shows empty text.
                        label.Text = header.NameVisible ? header.Name.Translate() : "";
                        // Horizontal alignment comes from the header, and vertical centering is
                        // always added.
                        label.Gravity = header.Alignment.GetAlignment() | Android.Views.GravityFlags.CenterVertical;
                        headerRow.AddView(label);
                        i++;
                    }
                }
            }
        }
    }
}
