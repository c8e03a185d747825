/*
 * Reports Android as the platform and the version from ActivityThread.App's name; that is null
 * when App or its version is missing.
 */
using Android.App;

namespace Ixrono.MvvmcrossEx.Plugins.Droid
{
    public class AppInfoPlugin : IAppInfoPlugin
    {
        public string AppVersion => ActivityThread.App?.GetName().Version?.ToString();

        public Platform Platform => Platform.Android;
    }
}
