/*
 * Hosts the credit card form for a CreditCardFormViewModelRequest and passes its layout to the
 * base class; OnCreate adds nothing beyond the base behaviour.
 */
using Android.App;
using Android.OS;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Core.ViewModels.Requests;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity]
    public class CreditCardFormView : ViewBase<CreditCardFormView, CreditCardFormViewModel, CreditCardFormViewModelRequest, bool>
    {
        public CreditCardFormView() : base(Resource.Layout.view_credit_card_form) { }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
        }
    }
}
