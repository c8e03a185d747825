/*
 * Presenter that closes a view model by finishing the activity that shows it. It also exposes the
 * view model of the front activity as the current menu view model.
 */
using Android.App;
using Android.OS;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using Ixrono.App4Sales.Client.Core.Interfaces;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace Ixrono.App4Sales.Client.Droid
{
    public class MvxCustomPresenter : MvxAndroidViewPresenter, ICurrentViewModel
    {
        public MvxCustomPresenter(IEnumerable<Assembly> androidViewAssemblies)
        : base(androidViewAssemblies)
        {
        }

        public override async Task<bool> Close(IMvxViewModel viewModel)
        {
            Activity currentActivity = CurrentActivity;

            // Only an MvvmCross view can be checked, so any other front activity makes Close
            // return false.
            if (!(currentActivity is IMvxView currentView))
            {
                return false;
            }

            if (currentView.ViewModel != viewModel)
            {
                // When the front activity shows another view model, the activity is looked up by
                // the type of the view model being closed.
                currentActivity = Setup.GetActivityByViewModel(viewModel.GetType());

                if (currentActivity == null)
                {
                    return false;
                }
            }

            currentActivity.Finish();

            return true;
        }

        /// <summary>
        /// Null when the front activity is not an AppCompat MvvmCross activity or its view model is
        /// not a menu view model.
        /// </summary>
        public IMenuViewModel CurrentViewModel => (CurrentActivity as MvvmCross.Droid.Support.V7.AppCompat.MvxAppCompatActivity)?.ViewModel as IMenuViewModel;
    }
}
