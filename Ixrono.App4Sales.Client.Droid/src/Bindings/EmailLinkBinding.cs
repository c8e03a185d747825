/*
 * Shows a bound string as a tappable mailto link in a TextView and opens the device's mail handler
 * for that address on tap. Each new value clears the text and detaches the previous click handler.
 * If the value is not blank, it then sets the link text and attaches a fresh handler, so the view
 * never holds more than one handler from this binding.
 */
using System;
using Android.OS;
using Android.Widget;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Binding.Target;

namespace Ixrono.App4Sales.Client.Droid.Bindings
{
    /// <summary>
    /// This is the implementation of MvxAndroidTargetBinding for EmailLink
    /// </summary>
    public class EmailLinkBinding : MvxAndroidTargetBinding
    {
        private readonly TextView _textView;
        private EventHandler _onClick;

        public EmailLinkBinding(TextView textView)
            : base(textView)
        {
            _textView = textView;
        }

        protected override void SetValueImpl(object target, object value)
        {
            // Clearing first means a null or blank value leaves an empty view with no click
            // handler.
            _textView.Text = "";
            // The handler of an earlier value goes with its text.
            _textView.Click -= _onClick;

            if (!string.IsNullOrWhiteSpace(value?.ToString()))
            {
                // Android N added the flags overload of FromHtml and made the one-argument form
                // obsolete.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
                {
                    _textView.TextFormatted = Android.Text.Html.FromHtml($"<a href=\"mailto:{value}\">{value}</a>", 0);
                }
                else
                {
#pragma warning disable CS0618 // Type or member is obsolete
                    _textView.TextFormatted = Android.Text.Html.FromHtml($"<a href=\"mailto:{value}\">{value}</a>");
#pragma warning restore CS0618 // Type or member is obsolete
                }

                // One handler opens the current address.
                _onClick = (sender, e) =>
                {
                    var email = new Android.Content.Intent(Android.Content.Intent.ActionView);
                    email.SetData(Android.Net.Uri.Parse($"mailto:{value}"));
                    // The activity is resolved from the MvvmCross container when the link is
                    // tapped, so the intent starts from whichever activity is on top at that
                    // moment.
                    MvvmCross.Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity.StartActivity(email);
                };
                _textView.Click += _onClick;
            }
        }



        public override Type TargetType => typeof(string);

        public override MvvmCross.Binding.MvxBindingMode DefaultMode => MvvmCross.Binding.MvxBindingMode.OneWay;
    }
}
