/*
 * A row of matrix cells. The constructor adds numberOfCells A4SMatrixCell children that share one
 * inflater and the parent MatrixViewModel, each with its position as id. The Items setter assigns
 * the list's items to the cells in that order.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Util;
using Ixrono.App4Sales.Client.Models;
using System.Collections.Generic;
using Ixrono.App4Sales.Client.Core.ViewModels;

namespace Ixrono.App4Sales.Client.Droid.Controls.Matrix
{
    public class A4SMatrixRow : LinearLayout
    {
        private List<Item> _items;

        public List<Item> Items
        {
            get
            {
                return _items;
            }
            set
            {
                // Reassigning the same list instance returns early, so changes made inside that
                // list do not reach the cells this way.
                if (_items == value) return;

                _items = value;

                var index = 0;

                // Items beyond numberOfCells find no cell and are skipped; a null list fills none.
                foreach (var item in _items ?? new List<Item>())
                {
                    var cell = this.FindViewById<A4SMatrixCell>(index);
                    if (cell != null)
                    {
                        cell.Item = item;
                        index++;
                    }
                }
            }
        }

        public A4SMatrixRow(Context context, int numberOfCells, MatrixViewModel parent) : this(context, null, numberOfCells, parent) { }
       
        public A4SMatrixRow(Context context, IAttributeSet attrs, int numberOfCells, MatrixViewModel parent) : base(context, attrs)
        {
            var layoutInflater = (LayoutInflater)this.Context.GetSystemService(Context.LayoutInflaterService);

            for (var i = 0; i < numberOfCells; i++)
            {
                var cell = new A4SMatrixCell(this.Context, layoutInflater, parent);
                // The Items setter finds cells by this id, so ids must stay 0 to numberOfCells -
                // 1.
                cell.Id = i;

                this.AddView(cell);
            }
        }
    }
}
