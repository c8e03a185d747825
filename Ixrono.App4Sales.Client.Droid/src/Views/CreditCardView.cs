/*
 * Shows a customer's credit card screen and chooses between two layout sections after the base
 * setup.
 */
using Android.App;
using Android.OS;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Models;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity]
    public class CreditCardView : ViewBase<CreditCardView, CreditCardViewModel, Customer, bool>
    {
        public CreditCardView() : base(Resource.Layout.view_credit_card) { }
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // With no card, the data section is hidden; with a card, the other section is hidden,
            // so exactly one of the two shows.
            if (ViewModel.Customer.CreditCard == null)
            {
                FindViewById<Android.Widget.LinearLayout>(Resource.Id.linearLayoutWithData).Visibility = Android.Views.ViewStates.Gone;
            }
            else
            {
                FindViewById<Android.Widget.LinearLayout>(Resource.Id.linearLayout).Visibility = Android.Views.ViewStates.Gone;
            }
        }
    }
}
