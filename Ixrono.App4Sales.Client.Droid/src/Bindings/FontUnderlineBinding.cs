/*
 * Turns underlining of a TextView on or off from a bound bool; other values are ignored.
 */
using System;
using Android.Graphics;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.Target;

namespace Ixrono.App4Sales.Client.Droid.Bindings
{
    public class FontUnderlineBinding : MvxAndroidTargetBinding
    {
        private readonly TextView _textView;

        public FontUnderlineBinding(TextView textView) : base(textView)
        {
            _textView = textView;
        }

        protected override void SetValueImpl(object target, object value)
        {
            if (value is bool isUnderline)
            {
                // The assignment replaces the whole flag set: true leaves only UnderlineText, and
                // false clears every paint flag, not just the underline.
                _textView.PaintFlags = isUnderline ? PaintFlags.UnderlineText : 0;
            }
        }

        public override Type TargetType => typeof(bool);

        public override MvvmCross.Binding.MvxBindingMode DefaultMode => MvvmCross.Binding.MvxBindingMode.OneWay;

    }
}
