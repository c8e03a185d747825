/*
 * Shows a bound phone number as a link in a TextView and places a call when it is tapped. On
 * Android 6.0 and later, a tap first checks the CallPhone permission. If the permission is
 * missing, the binding hands OnRequestPermissionsResult to the top activity through
 * IHandlePermissions and requests it. The call then goes ahead only if the activity invokes that
 * delegate with the result. The number is kept in a field as well as in the click closure, because
 * the result arrives without it.
 */
using System;
using Acr.UserDialogs;
using Android;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Widget;
using MvvmCross;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Binding.Target;
using Ixrono.App4Sales.Client.Droid.Interfaces;

namespace Ixrono.App4Sales.Client.Droid.Bindings
{
    /// <summary>
    /// This is the implementation of MvxAndroidTargetBinding for PhoneLink
    /// </summary>
    public class PhoneLinkBinding : MvxAndroidTargetBinding
    {
        /// <summary>
        /// Latest non-blank number, read by OnRequestPermissionsResult, which receives no number of
        /// its own.
        /// </summary>
        private string _value;
        /// <summary>
        /// Kept so the next value can detach it; removing it while it is still null has no effect.
        /// </summary>
        private EventHandler _onClick;
        private readonly TextView _textView;
        public PhoneLinkBinding(TextView textView) : base(textView)
        {
            _textView = textView;
        }

        /// <summary>
        /// Only string values are handled; any other value type, including null, leaves the current
        /// text and click handler untouched.
        /// </summary>
        protected override void SetValueImpl(object target, object value)
        {
            if (value is string)
            {
                // The handler of an earlier number goes with its text.
                _textView.Click -= _onClick;
                if (!string.IsNullOrWhiteSpace(value.ToString()))
                {
                    _value = value.ToString();

                    if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
                    {
                        // Both branches build the same markup; they differ only in which FromHtml
                        // overload they use, since the one-argument form is obsolete from Android
                        // N.
                        _textView.TextFormatted = Android.Text.Html.FromHtml(string.Format("<a href=\"{0}\">{1}</a>", value, value), 0);
                    }
                    else
                    {
#pragma warning disable CS0618 // Type or member is obsolete
                        _textView.TextFormatted = Android.Text.Html.FromHtml(string.Format("<a href=\"{0}\">{1}</a>", value, value));
#pragma warning restore CS0618 // Type or member is obsolete
                    }

                    // One handler calls the current number.
                    _onClick = (sender, e) =>
                    {
                        // Check if we're running on Android 6.0 or higher
                        if (Build.VERSION.SdkInt > BuildVersionCodes.LollipopMr1)
                        {
                            if (ContextCompat.CheckSelfPermission(Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity,
                                    Manifest.Permission.CallPhone) == Android.Content.PM.Permission.Granted)
                            {
                                MakeTheCall(value.ToString());
                            }
                            else
                            {
                                // The top activity must implement IHandlePermissions to receive
                                // the result.
                                var handlePermissions = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity as IHandlePermissions;

                                // Set just before the request so the result reaches this binding;
                                // the last binding to ask owns the slot.
                                handlePermissions.OnRequestPermissions = OnRequestPermissionsResult;
                                // Request code 666 is the value OnRequestPermissionsResult checks
                                // for.
                                ActivityCompat.RequestPermissions(Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity, new[] { Manifest.Permission.CallPhone }, 666);
                            }
                        }
                        else
                        {
                            // Before Android 6.0 the permission is granted at install.
                            MakeTheCall(value.ToString());
                        }
                    };
                    _textView.Click += _onClick;
                }
                else
                {
                    // Blank input clears the text and has no click handler.
                    _textView.Text = "";
                }
            }
        }

        /// <summary>
        /// Starts an ActionCall intent for tel: plus the number from the top activity. Any
        /// exception from building or starting the intent is swallowed, so a failed call does
        /// nothing visible.
        /// </summary>
        private void MakeTheCall(string value)
        {
            try
            {
                var callIntent = new Android.Content.Intent(Android.Content.Intent.ActionCall);
                callIntent.SetData(Android.Net.Uri.Parse("tel:" + value));
                Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity.StartActivity(callIntent);

            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Reached through the delegate set on the activity; results for other request codes are
        /// ignored.
        /// </summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            if (requestCode == 666)
            {
                // Starting at false means an empty grantResults counts as denied, and no call is
                // made.
                bool allPermissionsGranted = false;
                foreach (var permission in grantResults)
                {
                    // Each pass overwrites the flag and the loop stops at the first denial, so it
                    // ends true only if every entry was granted; for {Granted, Denied} it ends
                    // false.
                    allPermissionsGranted = permission == Android.Content.PM.Permission.Granted;
                    if (!allPermissionsGranted)
                        break;
                }

                if (allPermissionsGranted)
                {
                    // Uses the field rather than a closure, so the number dialled is the latest
                    // bound one.
                    MakeTheCall(this._value);
                }
            }
        }

        public override Type TargetType => typeof(string);

        public override MvvmCross.Binding.MvxBindingMode DefaultMode => MvvmCross.Binding.MvxBindingMode.OneWay;
    }
}
