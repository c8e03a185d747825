/*
 * Builds one order-line row of an order list, in two layouts. A4SOrderLineRow gives each order
 * header its own column. A4SOrderLineMobileRow puts the image, code, description and instruction
 * in fixed views and shows the other headers as label/value pairs. The shared base constructor has
 * the subclass draw the row, then wires click and long-click handling and subscribes to the order
 * service's OrderLineChanged event. Setting Position picks the line at that index in the view
 * model's OrderLines, fills the controls and repaints the background. A change reported for the
 * row's item code reloads it.
 */
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Extensions;
using Ixrono.App4Sales.Client.Droid.Handlers;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Enums;
using Ixrono.MvvmcrossEx.Core.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using CoreStringExtensions = Ixrono.MvvmcrossEx.Core.Extensions.StringExtensions;

namespace Ixrono.App4Sales.Client.Droid.Controls
{
   /// <summary>
   /// Holds the state both layouts share (headers, view model, action-mode handler, current item)
   /// and their click and selection behaviour; subclasses supply the drawing and the data binding.
   /// </summary>
   public abstract class A4SOrderLineTableLayout : TableLayout
   {
      /// <summary>
      /// Static, so it is shared by every row. After any row opens a line, a click on any row
      /// within one second is dropped.
      /// </summary>
      private static long _lastClickTime;

      /// <summary>
      /// Puts the line at the row's position into Item and fills the controls. It runs on each
      /// Position change and when the order service reports a change to Item's code.
      /// </summary>
      protected abstract void LoadData();
      /// <summary>
      /// Runs from the base constructor, before any subclass constructor body, so it can rely only
      /// on field initializers. It must create TableRow and add it to this layout.
      /// </summary>
      protected abstract void DrawOrderLineRow();

      public A4SOrderLineTableLayout(Context context, List<OrderHeader> orderHeaders, OrderTypeViewModel viewModel, ActionModeHandler<OrderLine> actionModeHandler)
         : this(context, null, orderHeaders, viewModel, actionModeHandler) { }
      public A4SOrderLineTableLayout(Context context, IAttributeSet attrs, List<OrderHeader> orderHeaders, OrderTypeViewModel viewModel, ActionModeHandler<OrderLine> actionModeHandler)
         : base(context, attrs)
      {
         this.OrderHeaders = orderHeaders;
         this.ViewModel = viewModel;
         this.ActionModeHandler = actionModeHandler;

         // Drawing comes first because BindClickEvents does nothing while TableRow is still null.
         DrawOrderLineRow();
         BindClickEvents();
         // Reloads only when the changed item code equals the current item's code; while Item is
         // null nothing happens.
         _orderLineChanged = (sender, e) =>
         {
            if (Item?.ItemCode == e)
               LoadData();
         };
         Mvx.IoCProvider.Resolve<IOrderService>().OrderLineChanged += _orderLineChanged;
      }

      /// <summary>
      /// Kept in a field so the same delegate instance can be removed on detach and added again on
      /// attach.
      /// </summary>
      private readonly System.EventHandler<string> _orderLineChanged;

      /// <summary>
      /// The app-wide order service outlives the row, so the row listens to it only while it is
      /// shown.
      /// </summary>
      protected override void OnAttachedToWindow()
      {
         base.OnAttachedToWindow();
         // Removing before adding keeps exactly one subscription, since the constructor has
         // already subscribed and the row may be attached more than once.
         Mvx.IoCProvider.Resolve<IOrderService>().OrderLineChanged -= _orderLineChanged;
         Mvx.IoCProvider.Resolve<IOrderService>().OrderLineChanged += _orderLineChanged;
      }

      protected override void OnDetachedFromWindow()
      {
         Mvx.IoCProvider.Resolve<IOrderService>().OrderLineChanged -= _orderLineChanged;
         base.OnDetachedFromWindow();
      }

      /// <summary>
      /// Background resource id used when Item isn't selected; A4SOrderLineRow sets it from the
      /// position's parity.
      /// </summary>
      protected int UnselectedBackgroundColor { get; set; }
      protected ActionModeHandler<OrderLine> ActionModeHandler { get; }
      protected List<OrderHeader> OrderHeaders { get; }
      protected OrderTypeViewModel ViewModel { get; }

      /// <summary>
      /// Created by DrawOrderLineRow; clicks and background colours act on this row view, not on
      /// the layout itself.
      /// </summary>
      protected TableRow TableRow { get; set; }
      /// <summary>
      /// The line currently shown, or null when the position is past the end of OrderLines.
      /// </summary>
      protected OrderLine Item { get; set; }

      private void BindClickEvents()
      {
         if (TableRow == null)
            return;

         TableRow.Click += (sender, e) =>
         {
            // Example: a line opened at 5000 ms blocks clicks until 6000 ms, so a click at 5600
            // gives 600 < 1000 and is ignored. Only opening a line stamps the time, so selection
            // toggles don't throttle each other.
            if (SystemClock.ElapsedRealtime() - _lastClickTime < 1000) return;
            if (Item == null) return;

            // In action mode a click flips the item's selection, repaints it and reports it to the
            // handler instead of opening the line.
            if (ActionModeHandler != null && ActionModeHandler.ActionModeEnabled)
            {
               Item.IsSelected = !Item.IsSelected;
               SetBackground();
               ActionModeHandler?.ToggleSelection(Item);
            }
            else
            {
               _lastClickTime = SystemClock.ElapsedRealtime();
               ViewModel.OpenOrderLine(Item);
            }
         };

         // A long click only starts action mode. It is ignored when there is no handler or when
         // action mode is already on; in that case plain clicks toggle selection.
         TableRow.LongClick += (sender, e) =>
         {
            if (Item == null)
               return;

            if (ActionModeHandler == null)
               return;

            if (ActionModeHandler.ActionModeEnabled)
               return;

            ActionModeHandler.StartActionMode(Item);
            Item.IsSelected = true;

            SetBackground();
         };
      }

      /// <summary>
      /// ?? binds tighter than ?:, so a null Item counts as unselected: selected gives
      /// cell_selected, and anything else gives UnselectedBackgroundColor.
      /// </summary>
      public void SetBackground()
      {
         TableRow
            ?.SetBackgroundResource(Item?.IsSelected ?? false ? Resource.Color.cell_selected : UnselectedBackgroundColor);
      }

   }

   /// <summary>
   /// Wide layout: each order header gets its own column, filled from the OrderLine property that
   /// the header's name maps to.
   /// </summary>
   public class A4SOrderLineRow : A4SOrderLineTableLayout
   {
      /// <summary>
      /// Column views keyed by header name; only headers whose column was actually created appear
      /// here.
      /// </summary>
      private Dictionary<string, View> _controls = new Dictionary<string, View>();
      private int _position;

      /// <summary>
      /// The order matters: LoadData sets Item and the parity colour, then SetBackground lays the
      /// selection colour over it.
      /// </summary>
      public int Position { get { return _position; } set { _position = value; LoadData(); SetBackground(); } }

      public A4SOrderLineRow(Context context, List<OrderHeader> orderHeaders, OrderTypeViewModel viewModel, ActionModeHandler<OrderLine> actionModeHandler)
         : this(context, null, orderHeaders, viewModel, actionModeHandler)
      {
      }

      public A4SOrderLineRow(Context context, IAttributeSet attrs, List<OrderHeader> orderHeaders, OrderTypeViewModel viewModel, ActionModeHandler<OrderLine> actionModeHandler)
         : base(context, attrs, orderHeaders, viewModel, actionModeHandler)
      {
      }

      protected override void DrawOrderLineRow()
      {
         TableRow = new TableRow(this.Context);
         var controlNum = 0;

         _controls = new Dictionary<string, View>();
         foreach (var header in OrderHeaders)
         {
            // A failure building one header's column is swallowed, so the remaining headers still
            // get their columns.
            try
            {
               // ExtraColumn headers get no column, and a repeated header name keeps only its
               // first column.
               if (header.Name.IsEquals("ExtraColumn"))
                  continue;

               if (_controls.ContainsKey(header.Name))
                  continue;

               // Only a non-null control is kept and counted, so controlNum is the index among
               // created columns, not among headers.
               var control = TableRow.GetColumn(header, Resource.Layout.item_order_line_column_text);
               if (control != null)
               {
                  control.SetWidth(this, header, 50, controlNum);
                  _controls.Add(header.Name, control);
                  TableRow.AddView(control);
                  controlNum++;
               }
            }
            catch { }
         }

         this.AddView(TableRow);

         // A divider one dp high, drawn from cell_divider, spans the full width below the row.
         var lineView = new View(this.Context)
         {
            LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, Context.DpToPx(1)),
            Background = Android.Support.V4.Content.Res.ResourcesCompat
               .GetDrawable(this.Context.Resources, Resource.Drawable.cell_divider, null)
         };
         this.AddView(lineView);
      }

      protected override void LoadData()
      {
         // With three lines, position 3 or more gives a null Item. The row is then hidden rather
         // than left showing old values.
         Item = ViewModel.OrderLines != null && ViewModel.OrderLines.Count > _position
            ? ViewModel.OrderLines[_position]
            : null;

         this.Visibility = Item == null ? ViewStates.Gone : ViewStates.Visible;

         if (Item != null)
         {
            // Odd positions get the cell_hilight stripe and even ones are transparent; for
            // example, position 0 is transparent and position 1 is highlighted. The value is
            // stored so SetBackground can restore it after deselection.
            UnselectedBackgroundColor = _position % 2 == 1
               ? Resource.Color.cell_hilight : Resource.Color.transparent;
            TableRow.SetBackgroundResource(UnselectedBackgroundColor);

            foreach (var orderHeader in OrderHeaders)
            {
               // The header name selects the OrderLine property marked with the column attribute.
               // A null result leaves a text column empty.
               var property = OrderLineExtensions.FindProperty<OrderLine, Ixrono.App4Sales.Client.Models.Attributes.ColumnAttribute>(orderHeader.Name);

               var control = _controls.GetValueOrDefault(orderHeader.Name);
               if (control == null)
                  continue;

               // For an image column, the property's value is passed to GetImageUrl. A blank URL
               // shows transparent, and any other URL is loaded at 200 by 200 with both Glide
               // caches bypassed.
               if (control is ImageView)
               {
                  var imageUrl = ViewModel.GetImageUrl(property?.GetValue(Item)?.ToString());
                  if (!string.IsNullOrWhiteSpace(imageUrl))
                  {
                     var options = new Com.Bumptech.Glide.Request.RequestOptions()
                        .InvokeDiskCacheStrategy(Com.Bumptech.Glide.Load.Engine.DiskCacheStrategy.None)
                        .SkipMemoryCache(true)
                        .FitCenter()
                        .Override(200, 200);
                     Context.LoadImage(imageUrl, control as ImageView, options);
                  }
                  else
                     (control as ImageView).SetImageResource(Android.Resource.Color.Transparent);
               }
               else
                  (control as TextView).Text = property != null
                     ? property.GetValue<string>(Item) : null;
            }
         }
      }
   }

   /// <summary>
   /// Compact layout: the image, item code, description and instruction go into fixed views of an
   /// inflated layout. The remaining headers become label/value pairs in that layout's properties
   /// table.
   /// </summary>
   public class A4SOrderLineMobileRow : A4SOrderLineTableLayout
   {
      /// <summary>
      /// Value text views keyed by header name, one for each header placed in the properties table.
      /// </summary>
      private Dictionary<string, View> _controls = new Dictionary<string, View>();

      private ImageView _imageView;
      private TextView _itemCodeView;
      private TextView _descriptionView;
      private TextView _instructionView;
      private TableLayout _propertiesTable;
      private int _position;

      public int Position { get { return _position; } set { _position = value; LoadData(); SetBackground(); } }

      public A4SOrderLineMobileRow(Context context, List<OrderHeader> orderHeaders, OrderTypeViewModel viewModel, ActionModeHandler<OrderLine> actionModeHandler)
         : this(context, null, orderHeaders, viewModel, actionModeHandler)
      {
      }

      public A4SOrderLineMobileRow(Context context, IAttributeSet attrs, List<OrderHeader> orderHeaders, OrderTypeViewModel viewModel, ActionModeHandler<OrderLine> actionModeHandler)
         : base(context, attrs, orderHeaders, viewModel, actionModeHandler)
      {
      }

      protected override void DrawOrderLineRow()
      {
         // LoadData uses all five views looked up below, so the inflated layout must contain each
         // of these ids.
         TableRow = (TableRow)View.Inflate(this.Context, Resource.Layout.item_order_currency_mobile_row, null);

         _imageView = TableRow.FindViewById<ImageView>(Resource.Id.itemImage);
         _itemCodeView = TableRow.FindViewById<TextView>(Resource.Id.itemCode);
         _descriptionView = TableRow.FindViewById<TextView>(Resource.Id.description);
         _instructionView = TableRow.FindViewById<TextView>(Resource.Id.instruction);
         _propertiesTable = TableRow.FindViewById<TableLayout>(Resource.Id.propertiesTable);

         // Headers that have a dedicated view, and ExtraColumn, stay out of the label/value table.
         var properties = new List<OrderHeader>();
         _controls = new Dictionary<string, View>();
         foreach (var orderHeader in OrderHeaders)
         {
            if (orderHeader.Name.IsEquals("ExtraColumn")) continue;
            if (orderHeader.Name.IsEquals("ProductImage")) continue;
            if (orderHeader.Name.IsEquals("LineNumber")) continue;
            if (orderHeader.Name.IsEquals("ItemCode")) continue;
            if (orderHeader.Name.IsEquals("ItemDescription")) continue;
            if (orderHeader.Name.IsEquals("Instruction")) continue;

            properties.Add(orderHeader);
         }

         var tableRowViews = new List<View>();
         // One turn past the last header flushes the last pair.
         for (int i = 0; i <= properties.Count; i++)
         {
            // A header whose views fail to build is skipped, and the loop carries on.
            try
            {
               var orderHeader = i < properties.Count ? properties[i] : null;

               // A repeated header name is skipped before the flush check. The pending pair stays
               // and is flushed on the next turn.
               if (orderHeader != null && _controls.ContainsKey(orderHeader.Name))
                  continue;

               // Each table row takes exactly one label/value pair, which is two views. Trace with
               // headers A and B: turn 0 adds A's pair; turn 1 flushes A and adds B's; turn 2
               // flushes B and breaks.
               if (tableRowViews.Count == 2
                  || (tableRowViews.Count > 1 && i == properties.Count))
               {
                  var tr = new TableRow(this.Context);
                  foreach (var v in tableRowViews)
                     tr.AddView(v);
                  _propertiesTable.AddView(tr);
                  tableRowViews.Clear();
               }

               if (i == properties.Count)
                  break;

               // The label shows the translated header name, aligned to the start. The value view
               // stays empty until LoadData fills it. The pair is kept only if the value view
               // exists.
               var labelControl = TableRow.GetTextView(Alignment.Start, orderHeader.Name.Translate(), Resource.Layout.item_order_line_row_info, false);
               var valueControl = TableRow.GetTextView(orderHeader.Alignment, null, Resource.Layout.item_order_line_row_info, true);
               if (valueControl != null)
               {
                  tableRowViews.Add(labelControl);
                  tableRowViews.Add(valueControl);
                  _controls.Add(orderHeader.Name, valueControl);
               }
            }
            catch { }
         }

         SetColumnStretchable(1, true);

         this.AddView(TableRow);

         var lineView = new View(this.Context)
         {
            LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, Context.DpToPx(1)),
            Background = Android.Support.V4.Content.Res.ResourcesCompat
               .GetDrawable(this.Context.Resources, Resource.Drawable.cell_divider, null)
         };
         this.AddView(lineView);
      }

      protected override void LoadData()
      {
         // Same index guard as the wide row: past the end of OrderLines, Item is null and the row
         // is Gone.
         Item = ViewModel.OrderLines != null && ViewModel.OrderLines.Count > _position
            ? ViewModel.OrderLines[_position]
            : null;

         this.Visibility = Item == null ? ViewStates.Gone : ViewStates.Visible;

         if (Item != null)
         {
            TableRow.SetBackgroundResource(
               _position % 2 == 1 ? Resource.Color.cell_hilight : Resource.Color.transparent);

            // Each bind hides the four fixed views first. Only headers present in OrderHeaders
            // make their views visible again below.
            _imageView.Visibility = ViewStates.Gone;
            _itemCodeView.Visibility = ViewStates.Gone;
            _descriptionView.Visibility = ViewStates.Gone;
            _instructionView.Visibility = ViewStates.Gone;

            foreach (var orderHeader in OrderHeaders)
            {
               if (orderHeader.Name.IsEquals("ProductImage"))
               {
                  _imageView.Visibility = ViewStates.Visible;

                  // The image comes from the line's PictureId, not from a header-mapped property.
                  var imageUrl = ViewModel.GetImageUrl(Item.PictureId)?.ToString();
                  if (!string.IsNullOrWhiteSpace(imageUrl))
                  {
                     var options = new Com.Bumptech.Glide.Request.RequestOptions()
                        .InvokeDiskCacheStrategy(Com.Bumptech.Glide.Load.Engine.DiskCacheStrategy.None)
                        .SkipMemoryCache(true)
                        .FitCenter()
                        .Override(200, 200);
                     Context.LoadImage(imageUrl, _imageView, options);
                  }
                  else
                     _imageView.SetImageResource(Android.Resource.Color.Transparent);
               }
               else if (orderHeader.Name.IsEquals("LineNumber"))
               {
                  // With LineNumber and no ItemCode header, the code view shows "3."; when both
                  // headers exist, the ItemCode branch shows "3. X100".
                  if (!OrderHeaders.Any(x => x.Name == "ItemCode"))
                  {
                     _itemCodeView.Visibility = ViewStates.Visible;
                     _itemCodeView.Text = $"{Item.LineNumber}.";
                  }
               }
               else if (orderHeader.Name.IsEquals("ItemCode"))
               {
                  _itemCodeView.Visibility = ViewStates.Visible;
                  if (OrderHeaders.Any(x => x.Name == "LineNumber"))
                     _itemCodeView.Text = $"{Item.LineNumber}. {Item.ItemCode}";
                  else
                     _itemCodeView.Text = Item.ItemCode;
               }
               else if (orderHeader.Name.IsEquals("ItemDescription"))
               {
                  _descriptionView.Visibility = ViewStates.Visible;
                  _descriptionView.Text = Item.Description;
               }
               else if (orderHeader.Name.IsEquals("Instruction"))
               {
                  _instructionView.Visibility = ViewStates.Visible;
                  _instructionView.Text = Item.Instruction;
               }
               else
               {
                  // Every other header fills its value view in the properties table from the
                  // mapped property; headers without a value view are skipped.
                  var property = OrderLineExtensions.FindProperty<OrderLine, Ixrono.App4Sales.Client.Models.Attributes.ColumnAttribute>(orderHeader.Name);

                  var control = _controls.GetValueOrDefault(orderHeader.Name);
                  if (control != null)
                  {
                     (control as TextView).Text = property != null
                        ? property.GetValue<string>(Item) : null;
                  }
               }
            }
         }
      }
   }
}
