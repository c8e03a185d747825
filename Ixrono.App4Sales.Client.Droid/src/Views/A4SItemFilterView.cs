/*
 * Base activity view that gives item screens a filter popup driven by the view model's
 * ItemFiltersViewModel. On creation it inflates the popup layout once, wires its back and clear
 * buttons to the filter view model, and binds the popup's list, texts and visibilities to it.
 * Tapping the filter image button calls ShowAsPopup, which lets the subclass refresh its filters,
 * resets the list to item classes, hides the keyboard and shows that same layout as a dropdown.
 * HasActiveFilters is bound from the view model and swaps the button's icon.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Ixrono.App4Sales.Client.Core;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Controls;
using Ixrono.App4Sales.Client.Droid.Extensions;
using Ixrono.MvvmcrossEx.Core;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    /// <summary>
    /// Subclasses supply RefreshFilterPopup, which runs before every popup opening.
    /// </summary>
    public abstract class A4SItemFilterView<TContext, TViewModel, TViewModelRequest> : ViewBase<TContext, TViewModel, TViewModelRequest, bool>
        where TContext : ViewBase<TViewModel, TViewModelRequest, bool>
        where TViewModel : A4SItemFilterViewModelBase<TViewModelRequest>
    {
        private bool _hasActiveFilters;
        private static Logger Log = new Logger(typeof(A4SItemFilterView<TContext, TViewModel, TViewModelRequest>));

        protected A4SItemFilterView() { }
        protected A4SItemFilterView(int viewResourceId) : base(viewResourceId) { }

        public bool HasActiveFilters
        {
            get => _hasActiveFilters;
            // Besides storing the flag, the setter swaps the filter button icon between the badged
            // and plain image; the ?. skips the swap when no such button is found.
            set
            {
                _hasActiveFilters = value;
                var singleItemSelectionBtn = FindViewById<ImageButton>(Resource.Id.img_filter_button);
                singleItemSelectionBtn?.SetImageResource(value == true ? Resource.Mipmap.popup_filter_open_filters_badge : Resource.Mipmap.popup_filter);
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Runs after base.OnCreate because the setup looks up img_filter_button among the
            // activity's views and binds through BindingSet.
            InitializeItemFilters();
        }

        private void InitializeItemFilters()
        {
            var inflater = (LayoutInflater)GetSystemService(Context.LayoutInflaterService);
            // Inflated once with no root; every ShowAsPopup call reuses this same layout instance.
            var popupFilter = inflater.Inflate(Resource.Layout.layout_single_selection_popup, null);
            var btnBack = (ImageButton)popupFilter.FindViewById(Resource.Id.btn_filter_back);
            btnBack.Click += (sender, e) => { ViewModel.ItemFiltersViewModel.ShowItemClasses(); };

            var btnNoFilters = popupFilter.FindViewById<Button>(Resource.Id.btn_no_filter);
            btnNoFilters.Click += (sender, e) => ViewModel.ItemFiltersViewModel.Clear();

            var noFilterTextView = popupFilter.FindViewById<TextView>(Resource.Id.txt_nofilter_found);
            var recyclerview = (MvxRecyclerView)popupFilter.FindViewById(Resource.Id.recyclerview);
            recyclerview.ItemTemplateId = Resource.Layout.layout_list_row_itemselection;
            // The adapter shares the activity's binding context so each row binds to its element.
            recyclerview.Adapter = new MvxRecyclerAdapter((IMvxAndroidBindingContext)BindingContext);
            recyclerview.AddItemDecoration(new RecyclerViewDivider(this));

            var btnFilter = FindViewById<A4SImageButton>(Resource.Id.img_filter_button);
            btnFilter.Click += (sender, e) => ShowAsPopup(btnFilter, popupFilter, null);

            // HasFilters shows the list and the clear button, while the no-filter text uses the
            // inverted conversion, so either the list or the message is visible, never both.
            BindingSet.Bind(recyclerview)
                .For(x => x.Visibility)
                .To(v => v.ItemFiltersViewModel.HasFilters)
                .WithConversion("Visibility");

            BindingSet.Bind(recyclerview.Adapter)
                .For(x => x.ItemsSource)
                .To(v => v.ItemFiltersViewModel.Elements);

            BindingSet.Bind(recyclerview.Adapter)
                .For(x => x.ItemClick)
                .To(v => v.ItemFiltersViewModel.ElementClickedCommand);

            // Pushes the view model's flag into HasActiveFilters, whose setter updates the button
            // icon.
            BindingSet.Bind(this)
                .For(x => x.HasActiveFilters)
                .To(v => v.ItemFiltersViewModel.HasActiveFilters);

            BindingSet.Bind(btnBack)
                .For(x => x.Visibility)
                .To(v => v.ItemFiltersViewModel.BackButtonVisible)
                .WithConversion("Visibility");

            BindingSet.Bind(btnNoFilters)
                .For(x => x.Text)
                .To(v => v.ItemFiltersViewModel.ClearText);

            BindingSet.Bind(btnNoFilters)
                .For(x => x.Visibility)
                .To(v => v.ItemFiltersViewModel.HasFilters)
                .WithConversion("Visibility");

            BindingSet.Bind(noFilterTextView)
                .For(x => x.Text)
                .To(v => v.ItemFiltersViewModel.NoFiltersFoundText);

            BindingSet.Bind(noFilterTextView)
                .For(x => x.Visibility)
                .To(v => v.ItemFiltersViewModel.HasFilters)
                .WithConversion("InvertedVisibility");
        }

        protected abstract void RefreshFilterPopup();

        protected PopupWindow ShowAsPopup(View view, View layout, View parent)
        {
            try
            {
                // The subclass refreshes first, then the list is reset to the item class level, so
                // each opening starts from the top rather than where it was last left.
                RefreshFilterPopup();
                ViewModel.ItemFiltersViewModel.ShowItemClasses();

                // Hides the soft keyboard only when some view holds focus, since its window token
                // is needed.
                if (CurrentFocus != null)
                {
                    InputMethodManager inputManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
                    inputManager.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.None);
                }

                // Focusable is true so the popup takes input.
                var popup = new PopupWindow(layout, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, true);
                // A background drawable together with OutsideTouchable lets a touch outside
                // dismiss the popup.
                popup.SetBackgroundDrawable(new BitmapDrawable());
                popup.OutsideTouchable = true;
                // Anchored below the button, offset 13dp right and 2dp down, converted to pixels
                // for the device density.
                popup.ShowAsDropDown(view, this.DpToPx(13), this.DpToPx(2));
                popup.Update();
                return popup;
            }
            catch (Exception exc)
            {
                // Any failure is logged and null is returned; the click handler ignores the
                // result.
                Log.Error("Error in show as popup", exc, null);
                return null;
            }
        }
    }
}
