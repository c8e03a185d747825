/*
 * Restarts navigation at a named view. It finds the view's activity type by name and starts it
 * from the application context with flags that clear the activities above it, with single-top
 * added when data is kept.
 */
using Android.App;
using Android.Content;
using Ixrono.App4Sales.Client.Models;
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace Ixrono.App4Sales.Client.Droid
{
    public class NavigationStackHandler
    {
        private readonly Context _applicationcontext;
        private readonly Type _mainActivityType;

        public NavigationStackHandler(Context applicationcontext, Type mainActivityType)
        {
            _applicationcontext = applicationcontext;
            _mainActivityType = mainActivityType;
        }

        public async Task<bool> HandleClearBackstackHint(ClearBackstackHintA4S clearBackstackHint)
        {
            var intent = new Intent(
                _applicationcontext,
                GetViewType(clearBackstackHint.View));

            // Without SingleTop, ClearTop makes Android recreate an existing instance of the
            // target activity. With SingleTop added, the existing instance is kept and receives
            // the new intent.
            if (clearBackstackHint.ResetData)
            {
                // NewTask is needed because the intent is started from the application context
                // rather than from an activity.
                intent.SetFlags(ActivityFlags.ClearTop
                    | ActivityFlags.NewTask);
            }
            else
            {
                intent.SetFlags(ActivityFlags.ClearTop
                    | ActivityFlags.SingleTop
                    | ActivityFlags.NewTask);
            }

            _applicationcontext.StartActivity(intent);

            return true;
        }

        private Type GetViewType(string viewName)
        {
            // The lookup ignores case and searches only this assembly, under the Views namespace;
            // e.g. the name orderview matches a class OrderView there.
            var type = Assembly.GetExecutingAssembly().GetType("Ixrono.App4Sales.Client.Droid.Views." + viewName, false, true); // Views class needs to be in the Main namespace else the viewName won't map

            if (type == null)
            {
                // An unknown name stops navigation before any intent is started.
                throw new ArgumentNullException("Could not find a view with the name '" + viewName + "'");
            }

            return type;
        }
    }
}
