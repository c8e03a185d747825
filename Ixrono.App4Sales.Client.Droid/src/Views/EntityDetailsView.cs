/*
 * Pairs EntityDetailsViewModel with an activity typed by FlexibleDetailsViewModelRequest and bool,
 * and adds no setup beyond what the base class does.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Core.ViewModels.Requests;
using Ixrono.App4Sales.Client.Models;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    /// <summary>
    /// Details screen built entirely from the new_entity_details layout and its bindings.
    /// </summary>
    [Activity()]
    public class EntityDetailsView : ViewBase<EntityDetailsView, EntityDetailsViewModel, FlexibleDetailsViewModelRequest, bool>
    {

        /// <summary>
        /// The layout id goes to the base constructor, not to a SetContentView call here.
        /// </summary>
        public EntityDetailsView() : base(Resource.Layout.new_entity_details)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            // Only the base setup runs; this override adds nothing to it.
            base.OnCreate(bundle);            
        }
    }
}
