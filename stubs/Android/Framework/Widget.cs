// Stand-in for Mono.Android's Android.Widget (not served here): widgets that keep their text, checked state, image
// source, items and selection, and raise their events when the device acts on them. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Java.Lang;

namespace Android.Widget
{
    /// <summary>
    /// Widgets keep their state in fields and raise their events from setters: Text raises
    /// TextChanged, Checked raises CheckedChange, Progress raises ProgressChanged and
    /// Spinner.SetSelection raises ItemSelected. Constructors given an XmlAttributeSet read the
    /// starting text, hint, checked state, image source and orientation from it. PopupWindow
    /// records the activity on top and keeps itself in ActivityThread.Popups while showing.
    /// </summary>
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    public class TextView : View
    {
        private string _text = string.Empty;

        public TextView(Context context) : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _text = Value(attrs, "text") ?? string.Empty;
            Hint = Value(attrs, "hint");
            // Only inputType textPassword is recognized; every other value gives plain ClassText,
            // unlike Android, which maps each input type.
            InputType = (attrs as XmlAttributeSet)?["inputType"] == "textPassword" ? InputTypes.ClassText | InputTypes.TextVariationPassword : InputTypes.ClassText;
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs)
        {
        }

        /// <summary>An attribute's text, or the string it refers to.</summary>
        private string Value(IAttributeSet attrs, string name)
        {
            var text = (attrs as XmlAttributeSet)?[name];
            return text != null && text.StartsWith("@string/") ? Resources.GetString(Android.App.ActivityThread.ResourceId(text)) : text;
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(ImeAction actionId)
            {
                ActionId = actionId;
            }

            public ImeAction ActionId { get; }
            public bool Handled { get; set; }
        }

        public class TextChangedEventArgs : Android.Text.TextChangedEventArgs
        {
            public TextChangedEventArgs(string text) : base(text)
            {
            }
        }

        /// <summary>Setting the text raises TextChanged, as typing does.</summary>
        public string Text
        {
            get => _text;
            set
            {
                value ??= string.Empty;
                // Setting the same text raises nothing, and OnTextChanged gets start 0 and
                // lengthBefore 0 even when text is replaced; Android notifies on every setText and
                // passes the old length.
                if (value == _text)
                {
                    return;
                }

                _text = value;
                OnTextChanged(new Java.Lang.String(value), 0, 0, value.Length);
                TextChanged?.Invoke(this, new TextChangedEventArgs(value));
            }
        }

        public ICharSequence TextFormatted
        {
            set => Text = value?.ToString();
        }

        public string Hint { get; set; }
        public GravityFlags Gravity { get; set; }
        public Typeface Typeface { get; set; }
        public PaintFlags PaintFlags { get; set; }
        public float TextSize { get; set; }
        public InputTypes InputType { get; set; }

        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;

        public void SetTypeface(Typeface typeface, TypefaceStyle style) => Typeface = typeface;
        public void SetTextColor(Color color) { }
        public void SetMaxLines(int maxLines) { }
        public void SetSingleLine() { }
        /// <summary>
        /// Always four nulls, since SetCompoundDrawablesWithIntrinsicBounds keeps nothing.
        /// </summary>
        public Drawable[] GetCompoundDrawables() => new Drawable[4];
        public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom) { }

        protected virtual void OnTextChanged(ICharSequence text, int start, int lengthBefore, int lengthAfter) { }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }

        public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public void SetSelection(int index) { }

        public virtual bool OnKeyLongPress(Keycode keyCode, KeyEvent e) => false;
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }

        public Button(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }
    }

    public class CompoundButton : Button
    {
        private bool _checked;

        /// <summary>A tap toggles it, whether it was made in code or inflated from a layout.</summary>
        public CompoundButton(Context context) : base(context)
        {
            // The toggle is a Click handler, so HasOnClickListeners is true for every compound
            // button and a disabled one does not toggle; Android toggles inside performClick
            // without a listener.
            Click += (sender, e) => Checked = !Checked;
        }

        public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _checked = (attrs as XmlAttributeSet)?["checked"] == "true";
            Click += (sender, e) => Checked = !Checked;
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }

        public bool Checked
        {
            get => _checked;
            set
            {
                if (value == _checked)
                {
                    return;
                }

                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }

        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class ToggleButton : CompoundButton
    {
        public ToggleButton(Context context) : base(context)
        {
        }

        public ToggleButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context)
        {
        }

        public Switch(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class SeekBar : View
    {
        private int _progress;

        public SeekBar(Context context) : base(context)
        {
        }

        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public class ProgressChangedEventArgs : EventArgs
        {
            public int Progress { get; set; }
        }

        public int Progress
        {
            get => _progress;
            set
            {
                // Every set raises ProgressChanged, even with an unchanged value, and the value is
                // not clamped; Android clamps to 0..max and notifies only on change.
                _progress = value;
                ProgressChanged?.Invoke(this, new ProgressChangedEventArgs { Progress = value });
            }
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Source = (attrs as XmlAttributeSet)?["src"]?.Split('/').Last();
        }

        public class ScaleType : Java.Lang.Object
        {
            public static ScaleType Center { get; } = new ScaleType();
            public static ScaleType FitCenter { get; } = new ScaleType();
        }

        /// <summary>What the image shows: a drawable's name or a file's path.</summary>
        public string Source { get; set; }

        public void SetImageResource(int resId) => Source = Android.App.ActivityThread.ResourceName(resId);

        /// <summary>MvvmCross's DrawableId binding target: the drawable resource shown.</summary>
        public int DrawableId
        {
            get => Android.App.ActivityThread.ResourceId("@drawable/" + Source);
            set => SetImageResource(value);
        }
        public void SetImageDrawable(Drawable drawable) => Source = drawable?.Source;
        public void SetScaleType(ScaleType scaleType) { }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
        }

        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = (attrs as XmlAttributeSet)?["orientation"] == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
        }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            /// <summary>
            /// The weight is ignored; Android keeps it in the Weight field.
            /// </summary>
            public LayoutParams(int width, int height, float weight) : base(width, height)
            {
            }

            public GravityFlags Gravity { get; set; }
        }

        public Orientation Orientation { get; set; }
    }

    public class TabWidget : LinearLayout
    {
        public TabWidget(Context context) : base(context)
        {
        }

        public int CurrentTab { get; private set; }

        public void SetCurrentTab(int index) => CurrentTab = index;
    }

    public class TableLayout : LinearLayout
    {
        public TableLayout(Context context) : base(context)
        {
        }

        public TableLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public new class LayoutParams : LinearLayout.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }

        public bool StretchAllColumns { get; set; }

        public void SetColumnStretchable(int columnIndex, bool isStretchable) { }
    }

    public class TableRow : LinearLayout
    {
        public TableRow(Context context) : base(context)
        {
        }

        public TableRow(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public new class LayoutParams : LinearLayout.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context)
        {
        }

        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public HorizontalScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }
    }

    /// <summary>Something that has items: Count and the item at a position.</summary>
    public interface IListAdapter
    {
        int Count { get; }
        object GetItem(int position);
    }

    public class AdapterView : ViewGroup
    {
        public AdapterView(Context context) : base(context)
        {
        }

        public AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }

        public virtual IListAdapter Adapter { get; set; }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        /// <summary>A tap on the item at a position.</summary>
        public virtual void PerformItemClick(int position) => ItemClick?.Invoke(this, new ItemClickEventArgs(position));

        protected void RaiseItemSelected(int position) => ItemSelected?.Invoke(this, new ItemSelectedEventArgs(position));
    }

    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context)
        {
        }

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class Spinner : AdapterView
    {
        public Spinner(Context context) : base(context)
        {
        }

        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        private int _reported = -1;

        public int SelectedItemPosition { get; private set; }

        public void SetSelection(int position)
        {
            // ItemSelected is raised at once on every call, even for the current position; Android
            // reports a selection only when it changes.
            SelectedItemPosition = position;
            _reported = position;
            RaiseItemSelected(position);
        }

        /// <summary>As Android does once a spinner with items is laid out: reports a selection that was never reported.</summary>
        protected void ReportSelectionLater() => Android.OS.Looper.MainLooper.Post(() =>
        {
            if (_reported != SelectedItemPosition && Adapter?.Count > 0)
            {
                SetSelection(SelectedItemPosition);
            }
        });

        public override void PerformItemClick(int position) => SetSelection(position);
    }

    public class DatePicker : View
    {
        public DatePicker(Context context) : base(context)
        {
        }
    }

    /// <summary>A window over the activity that showed it, until it is dismissed; the device shows it and taps into it.</summary>
    public class PopupWindow : Java.Lang.Object
    {
        /// <summary>
        /// Width, height and focusable are ignored; Android keeps them as the popup's size and
        /// focusability.
        /// </summary>
        public PopupWindow(View contentView, int width, int height, bool focusable = false)
        {
            ContentView = contentView;
        }

        public View ContentView { get; }
        public bool OutsideTouchable { get; set; }
        public bool IsShowing { get; private set; }

        /// <summary>The activity that showed it.</summary>
        public Android.App.Activity Owner { get; private set; }

        public void SetBackgroundDrawable(Drawable background) { }
        public void ShowAsDropDown(View anchor, int xoff, int yoff) => Show();
        public void ShowAtLocation(View parent, GravityFlags gravity, int x, int y) => Show();
        public void Update() { }

        private void Show()
        {
            IsShowing = true;
            Owner = Android.App.ActivityThread.Top;
            lock (Android.App.ActivityThread.Popups)
            {
                Android.App.ActivityThread.Popups.Remove(this);
                Android.App.ActivityThread.Popups.Add(this);
            }
        }

        public void Dismiss()
        {
            IsShowing = false;
            lock (Android.App.ActivityThread.Popups)
            {
                Android.App.ActivityThread.Popups.Remove(this);
            }
        }
    }
}
