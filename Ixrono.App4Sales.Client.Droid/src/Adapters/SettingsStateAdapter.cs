/*
 * Builds settings tabs from the fragment type each FragmentInfo names rather than from its
 * position, so the entries can come in any order. The switch compares the type's short name with
 * nameof of each known settings fragment, creates that fragment and hands it the entry's view
 * model.
 */
using Android.Content;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Fragments;
using System.Collections.Generic;
using System.Linq;

namespace Ixrono.App4Sales.Client.Droid.Adapters
{
    public class SettingsStateAdapter : BaseFragmentStateAdapter
    {
        public SettingsStateAdapter(Context context, FragmentManager fragmentManager, IEnumerable<FragmentInfo> fragments)
        : base(context, fragmentManager, fragments)
        {
        }

        public override Fragment GetItem(int position)
        {
            var fragmentInfo = Fragments.ElementAt(position);

            // Only the simple type name is compared, e.g. an entry whose FragmentType is
            // OrderSettingsFragment matches the third case wherever that type lives.
            switch (fragmentInfo.FragmentType.Name)
            {
                case nameof(ConnectionSettingsFragment):

                    return new ConnectionSettingsFragment()
                    {
                        ViewModel = fragmentInfo.ViewModel as ConnectionSettingsViewModel
                    };

                case nameof(CatalogSettingsFragment):
                    return new CatalogSettingsFragment()
                    {
                        ViewModel = fragmentInfo.ViewModel as CatalogSettingsViewModel
                    };

                case nameof(OrderSettingsFragment):
                    return new OrderSettingsFragment()
                    {
                        ViewModel = fragmentInfo.ViewModel as OrderSettingsViewModel
                    };

                case nameof(GeneralSettingsFragment):

                    return new GeneralSettingsFragment()
                    {
                        ViewModel = fragmentInfo.ViewModel as GeneralSettingsViewModel
                    };

                // A type name not listed above goes to the base, which throws for that position.
                default:

                    return base.GetItem(position);
            }
        }
    }
}
