/*
 * Sets a TextView's text to the bound value after running it through the Translate string
 * extension.
 */
using System;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.Target;
using Ixrono.MvvmcrossEx.Core.Extensions;

namespace Ixrono.App4Sales.Client.Droid.Bindings
{
    /// <summary>
    /// This is the implementation of MvxAndroidTargetBinding for TranslatedText
    /// </summary>
    public class TranslatedTextBinding : MvxAndroidTargetBinding
    {
        private readonly TextView _textView;

        public TranslatedTextBinding(TextView textView)
            : base(textView)
        {
            _textView = textView;
        }

        protected override void SetValueImpl(object target, object value)
        {
            // A null value sets null text; any other value is converted with ToString before
            // translating.
            _textView.Text = value?.ToString().Translate();
        }


        public override Type TargetType => typeof(string);

        /// <summary>
        /// OneWay: changes flow only from the view model to the view, and the view never writes
        /// back.
        /// </summary>
        public override MvvmCross.Binding.MvxBindingMode DefaultMode => MvvmCross.Binding.MvxBindingMode.OneWay;
    }
}
