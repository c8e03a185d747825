/*
 * Shows a name and value pair in a table row and can shorten a long value. The first non-null
 * Value is kept as the original. After IsPopup, IsCollapsible and ShowMaximumLines are set,
 * LoadText either swaps the value for a right-aligned "....." placeholder or caps its line count.
 * A click on the value then restores the original text when collapsible, or calls ShowDescription
 * when a popup; both reset the alignment to left.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross;

namespace Ixrono.App4Sales.Client.Droid.Controls
{
	public class A4SFreeField : TableRow
	{
		TextView _name;
		TextView _value;

		string _originalValue;
		bool _isCollapsible;
        bool _isPopup;
        
		public string Name
		{
			get
			{
				return _name.Text;
			}
			set
			{
				_name.Text = value;
			}
		}

		public string Value
		{
			get
			{
				return _value.Text;
			}
			set
			{
				// Only the first non-null assignment is remembered; later ones change the display
				// but not what a collapse click restores.
				if (_originalValue == null)
					_originalValue = value;
				_value.Text = value;
				
			}
		}

		public A4SFreeField(Context context) : this(context, null)
		{
		}

		public A4SFreeField(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
			inflater.Inflate(Resource.Layout.free_field, this);

			_name = FindViewById<TextView>(Resource.Id.name);
			_value = FindViewById<TextView>(Resource.Id.FreeFieldValue);
		}


		public bool IsHyperlink
		{
			get;
			set;
		}


		public bool AlignRight
		{
			get
			{
				return _value.Gravity.HasFlag(GravityFlags.Right);
			}
			set
			{
				if (_value != null)
					_value.Gravity = value == true ? GravityFlags.Right : GravityFlags.Left;
			}

		}

		public bool IsCollapsible
		{
			get
			{
				return this._isCollapsible;
			}
			set
			{
				
				// Each true assignment subscribes CollapseText again, so repeated true values make
				// one click run it more than once.
				if (value == true)
                {
                    _value.Click += CollapseText;
                }
				else
					_value.Click -= CollapseText;

				this._isCollapsible = value;
			}

		}


        public bool IsPopup
		{
			get
			{
				return this._isPopup;
			}
			set
			{
				if (value == true)
			        _value.Click += ShowPopupDescription;
				else
					_value.Click -= ShowPopupDescription;

				this._isPopup = value;
			}

		}

        public int ShowMaximumLines
        {
            get; 
            set;
        }

		public System.Action ShowDescription
		{
			get;
			set;
		}


        public void LoadText()
        {

            // A count of 0 hides the value behind the placeholder: IsPopup with ShowMaximumLines 0
            // shows "....." right-aligned until clicked. A count of 3 keeps the text but shows at
            // most 3 lines.
            if (this.IsPopup == true && this.ShowMaximumLines == 0)
            {
                this.AlignRight = true;  
                _value.Text = ".....";              
            }


            if (this.IsPopup == true && this.ShowMaximumLines > 0)
                _value.SetMaxLines(this.ShowMaximumLines);

            if (this.IsCollapsible == true && this.ShowMaximumLines == 0)
            {
                this.AlignRight = true;
                _value.Text = ".....";
            }
            if (this.IsCollapsible == true && this.ShowMaximumLines > 0)
                _value.SetMaxLines(this.ShowMaximumLines);
			
            // Applies to plain fields as well, not only popup or collapsible ones.
            if (this.ShowMaximumLines > 0)
                _value.SetMaxLines(ShowMaximumLines);

        }

        void ShowPopupDescription(object sender, System.EventArgs e)
        {
            // Alignment is reset before the null check, so the placeholder moves left even when no
            // ShowDescription is set.
            AlignRight = false;
            if (ShowDescription == null)
                return;            
            ShowDescription();
		}
		
		void CollapseText(object sender, System.EventArgs e)
		{
			AlignRight = false;
			// Also returns when both are null; the line limit set by LoadText stays in place after
			// restoring.
			if (string.Equals(_originalValue, _value.Text))
				return;
			
			_value.Text = _originalValue;
		}

        
       

    }


}
