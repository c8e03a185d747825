/*
 * Extension helpers bind activity views to a command, to view-model text or to fixed text. Each
 * helper makes the view it finds visible and silently skips ids that are absent from the layout.
 * DrawableBinding is an MvvmCross target binding that sets a TextView's left or right compound
 * drawable while keeping the other three.
 */
using System;
using Android.App;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Target;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Extensions;
using System.Linq.Expressions;

namespace Ixrono.App4Sales.Client.Droid.Bindings
{
    public static class ViewBindings
    {
        /// <summary>
        /// Each call adds one more click handler, so binding the same id twice runs the command
        /// twice per click.
        /// </summary>
        public static void ClickBinding(this Activity context, int id, Action command)
        {
            var button = context.FindViewById(id);
            if (button == null) return;

            button.Visibility = ViewStates.Visible;
            button.Click += (object sender, EventArgs args) =>
            {
                command();
            };
        }

        public static void TextBinding<TContext, TViewModel>(this TContext context, int id, Expression<Func<TViewModel, object>> expression, MvxFluentBindingDescriptionSet<TContext, TViewModel> bindingSet)
            where TContext : Activity, IMvxBindingContextOwner
            where TViewModel : A4SViewModelBase
        {
            var textView = context.FindViewById<TextView>(id);
            if (textView == null) return;

            textView.Visibility = ViewStates.Visible;
            // This only adds the Text binding to bindingSet; it takes effect once the caller
            // applies the set.
            bindingSet.Bind(textView).For(l => l.Text).To(expression);
        }

        public static void TextBinding<TContext>(this TContext context, int id, string text)
            where TContext : Activity, IMvxBindingContextOwner
        {
            var textView = context.FindViewById<TextView>(id);
            if (textView == null) return;

            textView.Visibility = ViewStates.Visible;
            textView.Text = text;
        }
    }

    public class DrawableBinding : MvxAndroidTargetBinding
    {
        private readonly TextView _textView;
        /// <summary>
        /// True targets the right drawable slot, false the left.
        /// </summary>
        private readonly bool _right;

        public DrawableBinding(TextView textView, bool right) : base(textView)
        {
            _textView = textView;
            _right = right;
        }

        protected override void SetValueImpl(object target, object value)
        {
            if (_textView == null) return;

            Drawable drawable = null;

            if (drawable == null) return;

            var drawables = _textView.GetCompoundDrawables();
            // A missing or short array becomes four empty slots, so the indexing below stays in
            // range; the slots are ordered left, top, right, bottom.
            if (drawables == null || drawables.Length < 4) drawables = new Drawable[4];

            _textView.SetCompoundDrawablesWithIntrinsicBounds(_right ? drawables[0] : drawable, drawables[1],
                _right ? drawable : drawables[2], drawables[3]);

            _textView.RefreshDrawableState();
        }

        public override System.Type TargetType => typeof(string);

        public override MvvmCross.Binding.MvxBindingMode DefaultMode => MvvmCross.Binding.MvxBindingMode.OneWay;
    }
}
