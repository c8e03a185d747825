/*
 * Item detail screen that binds the view model's thumbnails, free fields, stock information and
 * delivery dates to matching view properties through one binding set. The activity handles
 * orientation and screen-size changes itself, so it re-inflates its layout instead of being
 * recreated.
 */
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Extensions;
using Ixrono.App4Sales.Client.Droid.Services;
using static Ixrono.App4Sales.Client.Droid.Extensions.ItemDetailsExtensions;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V4.View;
using Android.Content;
using Android.Content.Res;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Util;
using MvvmCross.Commands;
using MvvmCross.Droid.Support.V4;
using MvvmCross.IoC;
using Ixrono.App4Sales.Client.Core;
using Ixrono.App4Sales.Client.Droid.Controls;
using Ixrono.App4Sales.Client.Droid.Fragments;
using Ixrono.App4Sales.Client.Droid.Handlers;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Enums;
using Android.App;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class ItemDetailsView : ItemView<ItemDetailsView, ItemDetailsViewModel, Item>
    {
        public ItemDetailsView() : base(Resource.Layout.ItemDetailsView)
        {
        }
        
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            var bindingSet = this.CreateBindingSet<ItemDetailsView, ItemDetailsViewModel>();

            bindingSet.Bind(this).For(v => v.ThumbnailUrls).To(vm => vm.Thumbnails);
            bindingSet.Bind(this).For(v => v.FreeFields).To(vm => vm.FreeFields);
            bindingSet.Bind(this).For(v => v.StockInformation).To(vm => vm.StockInformation);
            bindingSet.Bind(this).For(v => v.DeliveryDates).To(vm => vm.DeliveryDates);

            // Nothing flows from the view model to the view properties until Apply is called.
            bindingSet.Apply();
        }
        
        public override void OnConfigurationChanged(Configuration newConfig)
        {
            // Re-inflating replaces every view, and the layout picked is the one for the new
            // configuration. The menu is therefore reloaded, and all properties are raised again
            // afterwards so the existing bindings push current values into the new views.
            SetContentView(Resource.Layout.ItemDetailsView);
            LoadMenu();
            ViewModel.RaiseAllPropertiesChanged();
            base.OnConfigurationChanged(newConfig);
        }
    }
}
