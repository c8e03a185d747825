/*
 * Plain view holder that lets the recycler adapters wrap any view.
 */
using Android.Support.V7.Widget;
using Android.Views;

namespace Ixrono.App4Sales.Client.Droid.Adapters
{
    public class CustomViewHolder : RecyclerView.ViewHolder
    {
        public CustomViewHolder(View v) : base(v)
        {
        }
    }
}
