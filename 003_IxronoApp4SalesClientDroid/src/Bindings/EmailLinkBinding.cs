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

        public EmailLinkBinding(TextView textView)
            : base(textView)
        {
            _textView = textView;
        }

        protected override void SetValueImpl(object target, object value)
        {
            _textView.Text = "";

            // A null or blank value leaves the view empty because the text was cleared above.
            if (!string.IsNullOrWhiteSpace(value?.ToString()))
            {
                if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
                {
                    // Flag 0 gives legacy HTML parsing, the same behaviour as the older overload
                    // below.
                    _textView.TextFormatted = Android.Text.Html.FromHtml($"<a href=\"mailto:{value}\">{value}</a>", 0);
                }
                else
                {
#pragma warning disable CS0618 // Type or member is obsolete
                    _textView.TextFormatted = Android.Text.Html.FromHtml($"<a href=\"mailto:{value}\">{value}</a>");
#pragma warning restore CS0618 // Type or member is obsolete
                }

                // Handlers pile up with each non-blank value, and every one of them opens its own
                // captured address.
                _textView.Click += (sender, e) =>
                {
                    var email = new Android.Content.Intent(Android.Content.Intent.ActionView);
                    email.SetData(Android.Net.Uri.Parse($"mailto:{value}"));
                    MvvmCross.Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity.StartActivity(email);
                };
            }
        }



        public override Type TargetType => typeof(string);

        public override MvvmCross.Binding.MvxBindingMode DefaultMode => MvvmCross.Binding.MvxBindingMode.OneWay;
    }
}
