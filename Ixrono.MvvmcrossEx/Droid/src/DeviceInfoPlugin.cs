/*
 * Reads device facts from the platform: the machine name as the id, the Android API level as an
 * invariant-culture number string, the two-letter UI language code, and whether any camera exists.
 */
using System;
using System.Globalization;
using Android.OS;

namespace Ixrono.MvvmcrossEx.Plugins.Droid
{
    public class DeviceInfoPlugin : IDeviceInfoPlugin
    {
        public string DeviceId => System.Environment.MachineName;

        public string OSVersion => ((int)Build.VERSION.SdkInt).ToString(CultureInfo.InvariantCulture);

        public string Language => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

        public bool HasCamera => Android.Hardware.Camera.NumberOfCameras > 0;
    }
}
