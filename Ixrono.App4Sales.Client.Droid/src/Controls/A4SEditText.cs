/*
 * Turns the Enter key and the soft keyboard's editor actions into a call of the EnterKeyPressed
 * command. Both handlers are attached in the constructor. When no command is set, they leave the
 * event unhandled so the EditText's default handling runs.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using System.Windows.Input;
using Android.Views.InputMethods;

namespace Ixrono.App4Sales.Client.Droid.Controls
{
	public class A4SEditText : EditText
	{
		public A4SEditText(Context c, IAttributeSet a)
			: base(c, a)
		{
			EditorAction += HandleKeyAction;
			KeyPress += Handle_KeyPress;                      
		}     

		public ICommand EnterKeyPressed
		{
			get;
			set;
		}

		void Handle_KeyPress(object sender, KeyEventArgs e)
		{           
			// Cleared first so keys other than Enter keep their default handling.
			e.Handled = false;
			if (e.KeyCode == Android.Views.Keycode.Enter)
			{
				if (this.EnterKeyPressed != null)
				{                    
					// The key's down and up both arrive here; the command runs once, on the down.
					if (e.Event.Action == Android.Views.KeyEventActions.Down)
						this.EnterKeyPressed.Execute(null);
					e.Handled = true;
				}
			}
		}

		public void HandleKeyAction(object MyObject, TextView.EditorActionEventArgs e)
		{
			e.Handled = false;
            if (e.ActionId == ImeAction.Done ||
                e.ActionId == ImeAction.Next ||
                e.ActionId == ImeAction.Go ||
                e.ActionId == ImeAction.Send ||
                e.ActionId == ImeAction.Unspecified)
            {
                if (this.EnterKeyPressed != null)
                {
                    var imm = (InputMethodManager)Context.GetSystemService(Context.InputMethodService);
                    // The keyboard is hidden before the command runs; NotAlways leaves it up if
                    // the user opened it explicitly.
                    imm.HideSoftInputFromWindow(this.WindowToken, HideSoftInputFlags.NotAlways);
                    this.EnterKeyPressed.Execute(null);
                    e.Handled = true;
                }
			}
		}
	}
}
