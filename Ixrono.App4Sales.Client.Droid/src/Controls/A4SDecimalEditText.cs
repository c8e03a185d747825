/*
 * Normalises decimal input in an edit field: a typed dot becomes the current culture's decimal
 * separator, only the last separator is kept, and the caret moves to match. Rewriting the text
 * calls OnTextChanged again, so a flag marks the rewrite and lets that nested call go straight to
 * the base.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Widget;
using Android.Views;
using Java.Lang;

using System.Globalization;

namespace Ixrono.App4Sales.Client.Droid.Controls
{
	public class A4SDecimalEditText : EditText
	{

		/// <summary>
		/// Set just before the text is rewritten; the nested call clears it.
		/// </summary>
		bool _hasChanged = false;

		public A4SDecimalEditText(Context c, IAttributeSet a)
			: base(c, a)
		{
		}
             

		protected override void OnTextChanged(ICharSequence text, int start, int lengthBefore, int lengthAfter)
		{
			if (_hasChanged)
			{
				_hasChanged = false;
				base.OnTextChanged(text, start, lengthBefore, lengthAfter);
				return;
			}

			try
			{
				// The caret goes after the inserted text, or stays at start after a deletion.
				var newIndex = start + lengthAfter;
				string result = text.ToString();

                var decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
				// Text without a dot passes through untouched, even if it holds several culture
				// separators.
				if (result.Contains("."))
				{
                    _hasChanged = true;

                    result = result.Replace(".", decimalSeparator);
                    // Example with separator ",": typing "." at index 3 of "1,52" gives "1,5.2"
                    // and newIndex 4. After replacing, the last separator is at 3, so the earlier
                    // one is dropped to give "15,2", and the caret moves back to 3, just after the
                    // comma.
                    var dotIndex = result.LastIndexOf(decimalSeparator, System.StringComparison.Ordinal);
                    if (dotIndex != -1)
                    {
                        var t = result.Substring(0, dotIndex);

                        if (t.Contains(decimalSeparator))
                        {
                            result = t.Replace(decimalSeparator, "") + result.Substring(dotIndex);
                            newIndex--;
                        }
                    }

					base.Text = result;
					SetSelection(newIndex);
				}
				else
				{
					base.OnTextChanged(text, start, lengthBefore, lengthAfter);
				}
			}
			catch (System.Exception) { }
		}

		public override bool OnKeyLongPress([Android.Runtime.GeneratedEnumAttribute] Keycode keyCode, KeyEvent e)
		{          
			return base.OnKeyLongPress(keyCode, e);
		}
	}
}
