/*
 * Static extension helpers for the Android client's UI: building order-line table cells and column
 * widths, animating row removal, scaling bitmaps to a 1280-pixel long side and encoding them as
 * Base64 JPEG, turning map feature results into text, loading images into ImageViews with Glide,
 * and building the labelled inputs of a customer form. The form path runs from CreateLayout to
 * GetLabel and GetControl, which picks an EditText, switch, date text or spinner by field type and
 * wires that control's change event back to the view model field. Controls get consecutive ids so
 * left and right focus moves by id ± 1. Several helpers catch all exceptions and return null or do
 * nothing.
 */
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Support.V4.Content;
using Android.Support.V4.Graphics.Drawable;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Load.Engine;
using Com.Bumptech.Glide.Request;
using Ixrono.MvvmcrossEx.Core;
using Ixrono.MvvmcrossEx.Core.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using IxronoApp = Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Core.ViewModels;
using MvvmCross;
using Android.App;
using Ixrono.App4Sales.Client.Droid.Fragments;
using System.IO;
using Android.Text;
using MvvmCross.Platforms.Android.Binding.Views;
using Ixrono.App4Sales.Client.Droid.LayoutInflaters;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.ViewModels;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Enums;
using Ixrono.App4Sales.Client.Models.Attributes;

namespace Ixrono.App4Sales.Client.Droid.Extensions
{
    public static class OrderLineExtensions
    {
        /// <summary>
        /// Plays the slide_left animation on the row with its duration forced to 500 ms, then
        /// removes the row after the same 500 ms so the slide finishes first. The parameterless
        /// Handler binds to the calling thread's looper, so this must be called on the UI thread.
        /// </summary>
        public static void DeleteWithAnimation(this ViewGroup layout, View row)
        {
            var anim = AnimationUtils.LoadAnimation(layout.Context, Resource.Animation.slide_left);
            anim.Duration = 500;
            row.StartAnimation(anim);

            // This delay must match anim.Duration; if one changes without the other, the row is
            // either removed mid-slide or stays visible after sliding out.
            new Handler().PostDelayed(() =>
            {
                layout.RemoveView(row);
            }, 500);
        }

        /// <summary>
        /// Returns a new, empty cell for one order column: an inflated image cell when header.Type
        /// equals "img" exactly (case-sensitive), otherwise a TextView from resourceId with the
        /// header's alignment and bold flag. The caller fills in the content.
        /// </summary>
        public static View GetColumn(this TableRow row, OrderHeader header, int resourceId)
        {
            FindProperty<IxronoApp.OrderLine, ColumnAttribute>(header.Name);
            if (header.Type == "img")
            {
                return View.Inflate(row.Context, Resource.Layout.OrderLines_CellImage, null) as ImageView;
            }
            else
            {
                return row.GetTextView(header.Alignment, null, resourceId, header.Bold);
            }
        }

        /// <summary>
        /// Inflates resourceId without a parent, and the layout's root must be a TextView, because
        /// the as-cast otherwise gives null and setting Gravity throws. A null value gives an empty
        /// cell, as GetColumn uses it.
        /// </summary>
        public static TextView GetTextView(this TableRow row, Client.Models.Enums.Alignment alignment, string value, int resourceId, bool bold = false)
        {
            var v = View.Inflate(row.Context, resourceId, null) as TextView;
            v.Gravity = alignment.GetAlignment();
            v.Text = value;
            if (bold) v.Typeface = Android.Graphics.Typeface.DefaultBold;

            return v;
        }

        /// <summary>
        /// Center maps to horizontal centering only; any value not listed falls back to Left.
        /// </summary>
        public static GravityFlags GetAlignment(this Ixrono.App4Sales.Client.Models.Enums.Alignment alignment)
        {
            switch (alignment)
            {                
                case Ixrono.App4Sales.Client.Models.Enums.Alignment.Left:
                    return GravityFlags.Left;
                case Ixrono.App4Sales.Client.Models.Enums.Alignment.Center:
                    return GravityFlags.CenterHorizontal;
                case Ixrono.App4Sales.Client.Models.Enums.Alignment.Right:
                    return GravityFlags.Right;
                default:
                    return GravityFlags.Left;
            }
        }

        /// <summary>
        /// A header with a Width gets that fixed width and the given height, both converted from dp
        /// to pixels. With no header or no Width, the column at index becomes stretchable and the
        /// cell gets width 0, so the table gives it a share of the leftover space. For example,
        /// Width 80 gives DpToPx(80), while a null Width gives a stretched column.
        /// </summary>
        public static void SetWidth(this View column, TableLayout layout, OrderHeader header, int height, int index)
        {
            if (header != null && header.Width.HasValue)
            {
                column.LayoutParameters = new TableRow.LayoutParams(column.Context.DpToPx(header.Width.Value), column.Context.DpToPx(height));
            }
            else
            {
                layout.SetColumnStretchable(index, true);
                column.LayoutParameters = new TableRow.LayoutParams(column.Context.DpToPx(0), column.Context.DpToPx(height));
            }
        }

        /// <summary>
        /// Returns the first public property of TObject that carries TAttribute and whose
        /// attribute's first constructor argument, as text, matches name through IsEquals, or null
        /// when none matches. Each such attribute must be applied with at least one constructor
        /// argument, or ConstructorArguments[0] throws.
        /// </summary>
        public static PropertyInfo FindProperty<TObject, TAttribute>(string name)
        {
            return typeof(TObject).GetProperties().FirstOrDefault(x =>
                x.IsDefined(typeof(TAttribute)) &&
                x.GetCustomAttributesData().FirstOrDefault(attr => attr.AttributeType == typeof(TAttribute)).ConstructorArguments[0].Value.ToString().IsEquals(name));
        }
    }

    public static class BitmapExtensions
    {
        /// <summary>
        /// Resizes, compresses as JPEG at quality 85 and returns the Base64 text. Any exception, or
        /// a blank encoding, gives null, so callers must check for null.
        /// </summary>
        public static string ToBase64(this Bitmap bitmap)
        {
            try
            {
                using (var stream = new MemoryStream())
                {
                    Resize(bitmap).Compress(Bitmap.CompressFormat.Jpeg, 85, stream);
                    var encoded = Convert.ToBase64String(stream.ToArray());
                    if (!string.IsNullOrWhiteSpace(encoded))
                    {
                        return encoded;
                    }
                }
            }
            catch
            {
                // Silence..
            }
            return null;
        }

        /// <summary>
        /// Scales the longer side to exactly 1280 px and keeps the aspect ratio, so smaller images
        /// are enlarged too. For example, 2560×1920 gives a factor of 2.0 and a result of 1280×960,
        /// and 640×480 gives a factor of 0.5 and the same 1280×960. Any square becomes 1280×1280.
        /// The int cast truncates the shorter side.
        /// </summary>
        private static Bitmap Resize(Bitmap bitmap)
        {
            int newSize = 1280;
            int width = bitmap.Width;
            int height = bitmap.Height;

            if (width > height)
            {
                float factor = width / (float)newSize;
                width = newSize;
                height = (int)(height / factor);
            }
            else if (height > width)
            {
                float factor = height / (float)newSize;
                height = newSize;
                width = (int)(width / factor);
            }
            else
            {
                height = newSize;
                width = newSize;
            }

            var result = Bitmap.CreateScaledBitmap(bitmap, width, height, true);
            // The source bitmap is recycled here, so callers lose it even when compression later
            // fails; one already of this size is the result itself and is kept.
            if (result != bitmap)
                bitmap.Recycle();
            return result;
        }
    }

    public static class FeatureExtensions
    {
        /// <summary>
        /// Builds one block per layer: the layer key on its own line, then each feature's Name
        /// value appended with no separator, then a line break. A feature with no Name adds
        /// nothing, because appending a null string to a StringBuilder is a no-op.
        /// </summary>
        public static string ToDisplayText(this IEnumerable<KeyValuePair<string, IEnumerable<Mapsui.Providers.IFeature>>> featureInfos)
        {
            StringBuilder sb = new StringBuilder();

            foreach (var featureinfo in featureInfos)
            {
                sb.Append(featureinfo.Key); // the layername
                sb.Append(System.Environment.NewLine);
                foreach (var feature in featureinfo.Value)
                {
                    sb.Append(feature.ToDisplayText("Name"));
                }
                sb.Append(System.Environment.NewLine);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns the string form of the value the feature's indexer gives for fieldKey, or null
        /// when that value is null.
        /// </summary>
        public static string ToDisplayText(this Mapsui.Providers.IFeature feature, string fieldKey)
        {
            var match = feature.Fields.FirstOrDefault(x => x.IsEquals(fieldKey));
            // The field lookup above is unused; a feature without a "Name" value gives no text.
            return feature[fieldKey]?.ToString();
        }
    }

    public static class GlideExtensions
    {
        /// <summary>
        /// A null view returns at once. A blank URL first clears the view with resource id 0, and
        /// the Glide request still runs with that URL. Exceptions raised while building the request
        /// are swallowed.
        /// </summary>
        public static void LoadImage(this Context context, string imageUrl, ImageView imageView, RequestOptions options)
        {
            try
            {
                if (imageView == null) return;

                if (string.IsNullOrWhiteSpace(imageUrl))
                {
                    imageView.SetImageResource(0);
                }

                Glide.With(context)
                    .Load(imageUrl)
                    .Apply(options)
                    .Into(imageView);
            }
            catch { }
        }

        /// <summary>
        /// Works like the URL overload, except that a null array returns early and leaves the
        /// view's current image in place.
        /// </summary>
        public static void LoadImage(this Context context, byte[] image, ImageView imageView, RequestOptions options)
        {
            try
            {
                if (imageView == null || image == null) return;

                Glide.With(context)
                    .Load(image)
                    .Apply(options)
                    .Into(imageView);
            }
            catch { }
        }
    }

    public static class NewCustomerExtensions
    {
        /// <summary>
        /// Builds one form cell as a vertical LinearLayout with the label above the control. On
        /// tablets the left column gets 15 dp outside and 7.5 dp toward the middle, and the right
        /// column 7.5 dp toward the middle and 15 dp outside, so the gap between columns is 15 dp.
        /// On phones both margins are 15 dp. Returns null if anything throws, including resolving
        /// IClientService.
        /// </summary>
        public static LinearLayout CreateLayout(this NewCustomerFieldViewModel field, Context context, LayoutInflater layoutInflater, int currentId, bool isLeftColumn)
        {
            try
            {
                var isTablet = Mvx.IoCProvider.Resolve<IClientService>().IsTablet;
                var startMargin = isLeftColumn || !isTablet ? context.DpToPx(15) : context.DpToPx(7.5f);
                var endMargin = isLeftColumn && isTablet ? context.DpToPx(7.5f) : context.DpToPx(15);
                var layoutParams = new TableRow.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                layoutParams.SetMargins(startMargin, 0, endMargin, 0);

                var layout = new LinearLayout(context) { LayoutParameters = layoutParams, Orientation = Orientation.Vertical };

                var label = field.GetLabel(context);
                layout.AddView(label);

                var control = field.GetControl(context, layoutInflater, currentId);
                layout.AddView(control);

                return layout;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Creates an empty cell with the right-column tablet margins (7.5 dp start, 15 dp end) and
        /// a 200 dp wide child, the same width as a field label.
        /// </summary>
        public static LinearLayout DummyLayout(this Context context)
        {
            var layoutParams = new TableRow.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            layoutParams.SetMargins(context.DpToPx(7.5f), 0, context.DpToPx(15), 0);

            var layout = new LinearLayout(context) { LayoutParameters = layoutParams, Orientation = Orientation.Vertical };
            var dummy = new View(context);
            dummy.LayoutParameters = new LinearLayout.LayoutParams(context.DpToPx(200), ViewGroup.LayoutParams.WrapContent);
            layout.AddView(dummy);

            return layout;
        }

        /// <summary>
        /// The label takes field.Label at a fixed 200 dp width with the A4STextView style;
        /// mandatory fields use the A4S_MandatoryIndicator color instead of black.
        /// </summary>
        public static View GetLabel(this NewCustomerFieldViewModel field, Context context)
        {
            var label = new TextView(context, null, Resource.Style.A4STextView, Resource.Style.A4STextView)
            {
                LayoutParameters = new LinearLayout.LayoutParams(context.DpToPx(200), ViewGroup.LayoutParams.WrapContent),
                Text = field.Label
            };
            label.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(context, field.FieldDefinition.Mandatory ? Resource.Color.A4S_MandatoryIndicator : Resource.Color.A4S_Black)));
            return label;
        }

        /// <summary>
        /// Each spinner case passes its own source list, the index of the current value, and a
        /// callback that writes the chosen item back to the matching value property. Any type not
        /// listed becomes a plain EditText.
        /// </summary>
        public static View GetControl(this NewCustomerFieldViewModel field, Context context, LayoutInflater layoutInflater, int currentId)
        {
            switch (field.Type)
            {
                case NewCustomerFieldType.Password:
                    return CreateEditText(field, context, currentId, true);

                case NewCustomerFieldType.Numeric:
                    return CreateEditText(field, context, currentId, false, true);

                case NewCustomerFieldType.Boolean:
                    return field.CreateSwitchCompat(context, currentId);

                case NewCustomerFieldType.Date:
                    return field.CreateDatePicker(context, currentId);

                case NewCustomerFieldType.Gender:
                    return field.CreateSpinner(context, layoutInflater, currentId, field.GenderSource, field.GenderSource.IndexOfSafe(field.GenderValue), (position) => field.GenderValue = field.GenderSource[position]);

                case NewCustomerFieldType.VatLiable:
                    return field.CreateSpinner(context, layoutInflater, currentId, field.VatLiableSource, field.VatLiableSource.IndexOfSafe(field.VatLiableValue), (position) => field.VatLiableValue = field.VatLiableSource[position]);

                case NewCustomerFieldType.PaymentCondition:
                    return field.CreateSpinner(context, layoutInflater, currentId, field.PaymentConditionSource, field.PaymentConditionSource.IndexOfSafe(field.PaymentConditionValue), (position) => field.PaymentConditionValue = field.PaymentConditionSource[position]);

                case NewCustomerFieldType.PriceList:
                    return field.CreateSpinner(context, layoutInflater, currentId, field.PriceListSource, field.PriceListSource.IndexOfSafe(field.PriceListValue), (position) => field.PriceListValue = field.PriceListSource[position]);

                case NewCustomerFieldType.Country:
                    return field.CreateSpinner(context, layoutInflater, currentId, field.CountrySource, field.CountrySource.IndexOfSafe(field.CountryValue), (position) => field.CountryValue = field.CountrySource[position]);

                case NewCustomerFieldType.Language:
                    return field.CreateSpinner(context, layoutInflater, currentId, field.LanguageSource, field.LanguageSource.IndexOfSafe(field.LanguageValue), (position) => field.LanguageValue = field.LanguageSource[position]);

                case NewCustomerFieldType.Dropdown:
                    return field.CreateSpinner(context, layoutInflater, currentId, field.DropdownSource, field.DropdownSource.IndexOfSafe(field.DropdownValue), (position) => field.DropdownValue = field.DropdownSource[position]);

                default:
                    return CreateEditText(field, context, currentId);
            }
        }

        /// <summary>
        /// Every TextChanged copies the text into field.TextValue. A mandatory field starts with
        /// the mandatory background when TextValue is blank, and shows it again after losing focus
        /// while empty; gaining focus always restores the normal background.
        /// </summary>
        private static EditText CreateEditText(NewCustomerFieldViewModel field, Context context, int currentId, bool isPasswordField = false, bool isNumeric = false)
        {
            var textField = new EditText(context);
            textField.SetBackgroundResource(field.FieldDefinition.Mandatory && string.IsNullOrWhiteSpace(field.TextValue) ? Resource.Drawable.A4SMandatoryTextBackground : Resource.Drawable.A4SEditTextBackground);
            textField.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.A4S_Black)));
            textField.TextSize = 12;
            textField.Id = currentId;
            textField.SetSingleLine();
            // With currentId 10, focus moves right to id 11 and left to id 9; nothing checks that
            // views with those ids exist.
            textField.NextFocusRightId = currentId + 1;
            textField.NextFocusLeftId = currentId - 1;
            textField.Text = field.TextValue;

            textField.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, context.DpToPx(36));
            (textField.LayoutParameters as LinearLayout.LayoutParams).SetMargins(0, context.DpToPx(5), 0, context.DpToPx(5));

            textField.TextChanged += (sender, e) =>
            {
                field.TextValue = textField.Text;
            };

            if (field.FieldDefinition.Mandatory)
            {
                textField.FocusChange += (sender, e) =>
                {
                    if (!e.HasFocus && string.IsNullOrWhiteSpace(textField.Text))
                    {
                        textField.SetBackgroundResource(Resource.Drawable.A4SMandatoryTextBackground);
                    }
                    else
                    {
                        textField.SetBackgroundResource(Resource.Drawable.A4SEditTextBackground);
                    }
                };
            }

            // Password takes precedence over numeric, and numeric input accepts a decimal point.
            // Other fields keep EditText's default input type.
            if (isPasswordField)
            {
                textField.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
            }
            else if (isNumeric)
            {
                textField.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
            }

            return textField;
        }

        /// <summary>
        /// Items render through the Spinner_Item and Spinner_DropdownItem templates, bound with the
        /// field as binding context. Each selection first passes the position to callback, then
        /// updates the background: for a mandatory field any position below 1 counts as no choice
        /// and shows the mandatory background.
        /// </summary>
        private static MvxSpinner CreateSpinner(this NewCustomerFieldViewModel field, Context context, LayoutInflater layoutInflater, int currentId, System.Collections.IEnumerable source, int selectedPosition, Action<int> callback)
        {
            var itemContext = new MvxAndroidBindingContext(context, new LayoutInflaterProvider(layoutInflater), field);
            var itemAdapter = new MvxAdapter(context, itemContext);

            var layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, context.DpToPx(36));
            layoutParams.SetMargins(0, context.DpToPx(5), 0, context.DpToPx(5));

            var spinner = new MvxSpinner(context, null, itemAdapter);
            spinner.SetPadding(context.DpToPx(5), context.DpToPx(5), context.DpToPx(5), context.DpToPx(5));
            spinner.SetBackgroundResource(Resource.Drawable.A4SEditTextBackground);
            spinner.LayoutParameters = layoutParams;
            spinner.ItemTemplateId = Resource.Layout.Spinner_Item;
            spinner.ItemsSource = source;
            spinner.DropDownItemTemplateId = Resource.Layout.Spinner_DropdownItem;

            spinner.NextFocusLeftId = currentId - 1;
            spinner.Id = currentId;
            spinner.NextFocusRightId = currentId + 1;

            // selectedPosition comes from IndexOfSafe, so it is 0 for a null value and -1 when the
            // value isn't in source.
            spinner.SetSelection(selectedPosition);

            spinner.ItemSelected += (sender, e) =>
            {
                callback?.Invoke(e.Position);

                if (field.FieldDefinition.Mandatory && e.Position < 1)
                {
                    spinner.SetBackgroundResource(Resource.Drawable.A4SMandatoryTextBackground);
                }
                else
                {
                    spinner.SetBackgroundResource(Resource.Drawable.A4SEditTextBackground);
                }
            };

            return spinner;
        }

        /// <summary>
        /// Every change writes the checked state to field.BooleanValue. In the tint lists the first
        /// state entry matches unchecked and the second checked, so both color arrays must keep
        /// that same order.
        /// </summary>
        private static SwitchCompat CreateSwitchCompat(this NewCustomerFieldViewModel field, Context context, int currentId)
        {
            var layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, context.DpToPx(36));
            layoutParams.SetMargins(0, context.DpToPx(5), 0, context.DpToPx(5));

            var switchControl = new SwitchCompat(context);
            switchControl.Id = currentId;
            switchControl.NextFocusRightId = currentId + 1;
            switchControl.NextFocusLeftId = currentId - 1;

            switchControl.LayoutParameters = layoutParams;
            switchControl.Checked = field.BooleanValue;
            switchControl.CheckedChange += (sender, e) =>
            {
                field.BooleanValue = e.IsChecked;
            };

            var states = new int[][]
            {
                    new int[] { -Android.Resource.Attribute.StateChecked },
                    new int[] { Android.Resource.Attribute.StateChecked },
            };
            var thumbColors = new int[]
            {
                    ContextCompat.GetColor(context, Resource.Color.A4S_SwitchThumbUnchecked),
                    ContextCompat.GetColor(context, Resource.Color.A4S_PrimaryColor),
            };
            var trackColors = new int[]
            {
                    ContextCompat.GetColor(context, Resource.Color.A4S_SwitchTrackUnchecked),
                    ContextCompat.GetColor(context, Resource.Color.A4S_PrimaryColorLight),
            };
            DrawableCompat.SetTintList(DrawableCompat.Wrap(switchControl.ThumbDrawable), new Android.Content.Res.ColorStateList(states, thumbColors));
            DrawableCompat.SetTintList(DrawableCompat.Wrap(switchControl.TrackDrawable), new Android.Content.Res.ColorStateList(states, trackColors));


            return switchControl;
        }

        /// <summary>
        /// Shows the date as text in the current culture's short date format ("d"). A tap opens a
        /// DatePickerFragment, and the chosen value updates both field.DateValue and the text. The
        /// context must be an Activity, since its FragmentManager shows the dialog; otherwise the
        /// as-cast gives null and the click throws.
        /// </summary>
        private static TextView CreateDatePicker(this NewCustomerFieldViewModel field, Context context, int currentId)
        {
            var textField = new TextView(context);
            textField.SetBackgroundResource(field.FieldDefinition.Mandatory && string.IsNullOrWhiteSpace(field.TextValue) ? Resource.Drawable.A4SMandatoryTextBackground : Resource.Drawable.A4SEditTextBackground);
            textField.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.A4S_Black)));
            textField.TextSize = 12;
            textField.Id = currentId;
            textField.NextFocusRightId = currentId + 1;
            textField.NextFocusLeftId = currentId - 1;

            textField.Gravity = GravityFlags.CenterVertical;
            textField.SetPadding(context.DpToPx(5), 0, context.DpToPx(5), 0);
            textField.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, context.DpToPx(36));
            (textField.LayoutParameters as LinearLayout.LayoutParams).SetMargins(0, context.DpToPx(5), 0, context.DpToPx(5));

            textField.Text = field.DateValue.ToString("d");

            textField.Click += (sender, e) =>
            {
                new DatePickerFragment(null, (val) =>
                {
                    field.DateValue = val;
                    textField.Text = val.ToString("d");
                }).Show((context as Activity).FragmentManager, DatePickerFragment.TAG);
            };

            return textField;
        }

        /// <summary>
        /// Returns defaultValue (0 unless given) for a null value. Otherwise it returns
        /// List.IndexOf, which gives the first equal item's index, or -1 when the value is absent.
        /// </summary>
        private static int IndexOfSafe<TObject>(this List<TObject> input, TObject value, int defaultValue = 0)
        {
            if (value == null)
            {
                return defaultValue;
            }
            else
            {
                return input.IndexOf(value);
            }
        }
    }
}
