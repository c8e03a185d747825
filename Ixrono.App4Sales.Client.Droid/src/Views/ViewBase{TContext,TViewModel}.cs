/*
 * A shorthand base for views whose view model takes an object parameter and gives back a bool
 * result; a subclass may pass the id of its layout resource.
 */
using Android.App;
using Android.Widget;
using MvvmCross.Platforms.Android.Views;
using Ixrono.App4Sales.Client.Core.ViewModels;
using static Android.Views.View;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    public abstract class ViewBase<TContext, TViewModel> : ViewBase<TContext, TViewModel, object, bool>
        where TContext : ViewBase<TViewModel, object, bool>
        where TViewModel : A4SViewModelBase<object, bool>
    {
        protected ViewBase() : base() { }

        protected ViewBase(int viewResourceId)
        {
            ViewResourceId = viewResourceId;
        }
    }
}
