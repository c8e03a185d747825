/*
 * Drops repeated actions: a call runs the action only if at least 1000 ms have passed since the
 * last call that was allowed to run.
 */
using Android.OS;
using System;

namespace Ixrono.App4Sales.Client.Droid.Handlers
{
    public class ClickHandler
    {
        private long _lastClickTime;

        public void PreventDoubleClick(Action methodToExecute)
        {
            if (SystemClock.ElapsedRealtime() - _lastClickTime < 1000)
            {
                return;
            }

            _lastClickTime = SystemClock.ElapsedRealtime();

            methodToExecute?.Invoke();
        }
    }
}
