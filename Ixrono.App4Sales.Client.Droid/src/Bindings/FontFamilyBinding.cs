/*
 * Switches a TextView between bold and normal weight from a bound bool.
 */
using System;
using Android.Graphics;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.Target;

namespace Ixrono.App4Sales.Client.Droid.Bindings
{
    public class FontFamilyBinding : MvxAndroidTargetBinding
    {
        private readonly TextView _textView;
        public FontFamilyBinding(TextView textView) : base(textView)
        {
            _textView = textView;
        }

        protected override void SetValueImpl(object target, object value)
        {
            // Non-bool values, including null, are ignored and keep the current style.
            if (value is bool isBold)
            {
                // A null typeface makes Android use its default font in the chosen style, so any
                // custom font family is replaced.
                _textView.SetTypeface(null, isBold ? TypefaceStyle.Bold : TypefaceStyle.Normal);
            }
        }

        public override Type TargetType => typeof(bool);

        public override MvvmCross.Binding.MvxBindingMode DefaultMode => MvvmCross.Binding.MvxBindingMode.OneWay;

    }
}
