/*
 * Base pager adapter for tabbed screens: it keeps the tab descriptions, reports how many there are
 * and returns each tab's title. Subclasses decide which fragment to build for a position. GetItem
 * here throws, so any position a subclass does not handle ends in an exception.
 */
using Android.Content;
using Android.Runtime;
using Android.Support.V4.App;
using Ixrono.App4Sales.Client.Droid.Fragments;
using System.Collections.Generic;
using System.Linq;

namespace Ixrono.App4Sales.Client.Droid.Adapters
{
    public class BaseFragmentStateAdapter : FragmentStatePagerAdapter
    {
        public IEnumerable<FragmentInfo> Fragments { get; private set; }

        /// <summary>
        /// Count and the title lookup both enumerate Fragments again on each call, so the sequence
        /// must keep the same order between calls for titles to match their tabs.
        /// </summary>
        public override int Count => Fragments.Count();

        protected BaseFragmentStateAdapter(System.IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public BaseFragmentStateAdapter(Context context, FragmentManager fragmentManager, IEnumerable<FragmentInfo> fragments)
            : base(fragmentManager)
        {
            Fragments = fragments;
        }

        public override Fragment GetItem(int position)
        {
            throw new System.NotImplementedException($"No viewModel implemented for the given tab position {position}");
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            return new Java.Lang.String(Fragments.ElementAt(position).Title);
        }
    }
}
