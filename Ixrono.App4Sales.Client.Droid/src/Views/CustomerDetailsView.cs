/*
 * An Android activity that shows a customer's details: a row of action icons at the top, a strip
 * of order-type buttons at the bottom, and a location map. Actions and the map come from the view
 * model through MvvmCross bindings set up in OnCreate. Setting Actions rebuilds the icon row, and
 * LocationMap is pushed into the map control once that control has been looked up. Both button
 * rows size themselves from the screen width in dp, show as many items as fit, and move the rest
 * into a bottom sheet opened by a More button. Rotation does not recreate the activity, so
 * OnConfigurationChanged re-inflates the layout and rebuilds every part, and OnResume rebuilds the
 * order-type buttons.
 */
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Controls.CustomerDetails;
using Ixrono.App4Sales.Client.Droid.Extensions;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Enums;
using Ixrono.App4Sales.Client.Models.Interfaces;
using Ixrono.MvvmcrossEx.Core.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    /// <summary>
    /// Declaring ScreenSize and Orientation here makes rotation call OnConfigurationChanged instead
    /// of destroying and recreating the activity.
    /// </summary>
    [Activity(ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class CustomerDetailsView : ViewBase<CustomerDetailsView, CustomerDetailsViewModel, Customer, bool>
    {
        /// <summary>
        /// Resolved from the MvvmCross container when the activity object is constructed; only the
        /// user profile's connector capabilities are read from it, to decide whether the
        /// credit-card icon appears.
        /// </summary>
        private readonly IStorageService _storageService = MvvmCross.Mvx.IoCProvider.Resolve<IStorageService>();

        /// <summary>
        /// Height in pixels of the action icons, 25 dp converted in OnCreate; it stays zero until
        /// OnCreate has run.
        /// </summary>
        private int _imageBtnHeight;
        /// <summary>
        /// Lower-case action descriptions that CreateActionImageButton matches to pick an icon;
        /// descriptions are lowercased before the comparison, so these constants must stay
        /// lower-case.
        /// </summary>
        private const string CreditCard = "creditcard";
        private const string ContactPersons = "contactpersons";
        private const string ContactPerson = "contactperson";
        private const string More = "more";
        private const string Location = "location";
        private const string Orders = "orders";
        private const string Invoices = "invoices";
        private CustomerLocationMap _mapControl;
        private List<CommandAction> _actions;

        public CustomerDetailsView() : base(Resource.Layout.customer_details_view)
        {
        }

        public List<CommandAction> Actions
        {
            get => _actions;
            // Every assignment, including the first one from the binding, clears and rebuilds the
            // icon row, so the layout must already be inflated when the binding fires.
            set
            {
                _actions = value;
                CreateActionButtons();
            }
        }

        public Mapsui.Map LocationMap
        {
            get => _mapControl?.Map;
            // A null map is ignored, and so is a map set while _mapControl is still null; the
            // value is not kept for later, so it must be assigned again once the control exists.
            set
            {
                if (_mapControl != null && value != null)
                {
                    _mapControl.Map = value;
                }
            }
        }

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            // Converted before the bindings are applied, because the Actions binding can build
            // icons that use this height.
            _imageBtnHeight = ContextExtensions.DpToPx(this, 25);

            // The map control has to be found before the LocationMap binding is applied, since the
            // setter drops values while _mapControl is null.
            LoadMapTouchEvent();

            BindingSet.Bind(this).For(v => v.Actions).To(vm => vm.Actions);
            BindingSet.Bind(this).For(v => v.LocationMap).To(vm => vm.LocationMap);
            ValidateLocationPermissions();
        }

        /// <summary>
        /// Order matters here: LoadMapTouchEvent must find the newly inflated map control before
        /// LocationMap is reassigned, or the map would go to the control from the discarded layout.
        /// </summary>
        public override void OnConfigurationChanged(Configuration newConfig)
        {
            // The activity handles rotation itself and is not recreated, so the layout is inflated
            // again here and the menu, map, action icons and order buttons are set up again for
            // the new width.
            SetContentView(Resource.Layout.customer_details_view);
            LoadMenu();
            LoadMapTouchEvent();
            LocationMap = ViewModel.LocationMap;
            CreateActionButtons();
            base.OnConfigurationChanged(newConfig);
            // Rebuilt after the base call, into the button container of the freshly inflated
            // layout.
            CreateOrderTypeButtons();
        }   

        /// <summary>
        /// Order-type buttons are rebuilt each time the activity returns to the foreground; the
        /// container is cleared first, so repeated calls do not duplicate buttons.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            CreateOrderTypeButtons();
        }

        /// <summary>
        /// Fills the top row with icon-and-label columns. The screen width minus 20 dp is divided
        /// into 75 dp slots. When there are more actions than slots, one slot is reserved for a
        /// More column that opens a bottom sheet with the overflow. Example: four slots fit, six
        /// actions, no credit-card icon: amountIcons starts at 1, the first three actions bring it
        /// to 4, the last three go to the More sheet, and each column gets a quarter of the width.
        /// </summary>
        private void CreateActionButtons()
        {
            if (Actions == null || Actions.Count == 0)
                return;

            var container = FindViewById<LinearLayout>(Resource.Id.item_detail_actions_container);

            container.RemoveAllViews();

            var containerWidth = this.GetScreenWidth() - this.DpToPx(20);
            var heightBtn = this.DpToPx(30);

            var amountIconsDp = this.PxToDp(containerWidth) / 75;
            var more = amountIconsDp < Actions.Count;
            // Starts at 1 to reserve the More slot, so the loop below stops placing icons one slot
            // early.
            var amountIcons = more ? 1 : 0;

            var moreActions = new List<CommandAction>();

            //List with buttons that are shown in the upper menu.
            var actions = new List<CommandAction>();

            //If credit cards are sent to the back office, add creditcard icon.
            if (_storageService.UserProfile.ConnectorCapabilities.SendCreditCardToBackoffice)
            {
                actions.Add(new CommandAction()
                {
                    Description = "Creditcard",
                    PredefinedType = CommandPredefinedType.CreditCard
                });
                amountIcons++;
            }

            for (var i = 0; i < Actions.Count; i++)
            {
                var action = Actions[i];

                // Once the used slots reach the slot count, every remaining action goes to the
                // overflow list.
                if (amountIconsDp <= amountIcons)
                {
                    moreActions.Add(action);
                }
                else
                {
                    actions.Add(action);
                    amountIcons++;
                }
            }

            foreach (var commandAction in actions)
            {
                // amountIcons now counts every visible column, More included, so each column gets
                // an equal share of containerWidth.
                container.AddView(GetImageLinearLayout(commandAction, (int)heightBtn, containerWidth, amountIcons));
            }

            LinearLayout moreBtn = null;

            if (more)
            {
                moreBtn = CreateMoreLinearLayout(moreActions, (int)heightBtn, Resource.Style.dynamic_button_custom, Resource.Drawable.button_more_action, containerWidth, amountIcons);
            }

            if (more && moreBtn != null)
            {
                container.AddView(moreBtn);
            }

            container.RefreshDrawableState();
        }

        /// <summary>
        /// Builds one column with an icon above a translated label, both running the same click
        /// action. The credit-card entry is created locally rather than bound, and it opens the
        /// credit-card view model; every other action is handed to ViewModel.ExecuteCommand.
        /// </summary>
        private LinearLayout GetImageLinearLayout(CommandAction commandAction,
            int btnHeight, int screenWidth, int amountIcons)
        {
            var linearLayout = new LinearLayout(new ContextThemeWrapper(this, Resource.Style.dynamic_button_custom_textview))
            {
                Orientation = Orientation.Vertical
            };

            Action action;

            if (commandAction.PredefinedType == CommandPredefinedType.CreditCard)
            {
                action = async () =>
                {
                    await ViewModel.ShowCreditCardViewModel();
                };
            }
            else
            {
                action = () => ViewModel.ExecuteCommand(commandAction);
            }

            // The untranslated description is passed so the icon lookup can match the lower-case
            // constants; only the label text is translated.
            linearLayout.AddView(CreateActionImageButton(commandAction.Description, action, _imageBtnHeight, (screenWidth / amountIcons),
                1, Resource.Style.dynamic_button_custom));
            linearLayout.AddView(CreateActionTextView(commandAction.Description.Translate(), action, btnHeight, (screenWidth / amountIcons), 1,
                        Resource.Style.dynamic_button_custom_textview));

            return linearLayout;
        }

        /// <summary>
        /// Create buttons for ordertypes and fill button container with them
        /// </summary>
        private void CreateOrderTypeButtons()
        {
            // Only order types flagged for the relation card are shown, in Sequence order;
            // positions in this list decide which types become buttons and which go to the
            // overflow sheet.
            var orderTypes = ViewModel.OrderTypes
                .Where(x => x.OnRelationCard)
                .OrderBy(x => x.Sequence)
                .ToList();

            var container = FindViewById<LinearLayout>(Resource.Id.button_container);

            container.RemoveAllViews();

            var screenWidth = this.GetScreenWidth();
            var height = this.DpToPx(45);
            // Each button needs 180 dp, and the count is capped at the number of order types.
            // Buttons use width 0 with weight 1, so the shown ones share the width equally.
            // Example: on a 360 dp wide screen two fit, so with five order types the first two
            // become buttons and the other three go into the bottom sheet.
            var btnsShow = this.PxToDp(screenWidth) / 180;

            if (btnsShow > orderTypes.Count)
                btnsShow = orderTypes.Count;

            for (var i = 0; i < btnsShow; i++)
            {
                // A local declared inside the loop, so each click lambda captures its own order
                // type.
                var orderType = orderTypes[i];

                var btn = CreateActionButton(orderTypes[i].Name, () => ViewModel.CreateOrder(orderType),
                    (int)height, 0, 1, Resource.Style.dynamic_button);

                container.AddView(btn);
            }

            if (btnsShow < orderTypes.Count)
            {
                // Passing btnsShow as the start index makes the sheet list only the order types
                // not already shown as buttons; the square More button opens it.
                var bottomSheet = CreateBottomSheetDialog(orderTypes, async type => await ViewModel.CreateOrder(type), btnsShow, (int)height, Resource.Style.dynamic_button);

                var btn = CreateMoreButton((int)height, Resource.Style.dynamic_button, Resource.Drawable.menu_icon);

                btn.Click += (sender, e) => { bottomSheet.Show(); };

                container.AddView(btn);
            }
        }

        //Action image button for the upper menu
        private ImageButton CreateActionImageButton(string text, Action onClick, int height,
            int width, int weight, int resourceId)
        {
            var p = new LinearLayout.LayoutParams(width, height, weight)
            {
                Gravity = GravityFlags.Center
            };
            // These margins are raw pixels, not dp.
            p.SetMargins(0, 20, 0, 0);

            var btn = new ImageButton(new ContextThemeWrapper(this, resourceId), null, resourceId)
            {
                LayoutParameters = p,
            };

            // The icon is chosen from the lowercased description; unknown descriptions and a null
            // description fall back to the app icon.
            switch (text?.ToLower())
            {
                case CreditCard:
                    btn.SetImageResource(Resource.Drawable.button_credit_card_invert);
                    break;
                case ContactPerson or ContactPersons:
                    btn.SetImageResource(Resource.Drawable.button_contact_invert);
                    break;
                case Orders or Invoices:
                    btn.SetImageResource(Resource.Drawable.button_order_invert);
                    break;
                case Location:
                    btn.SetImageResource(Resource.Drawable.button_location_invert);
                    break;
                case More:
                    btn.SetImageResource(Resource.Drawable.button_more_action);
                    break;
                default:
                    btn.SetImageResource(Resource.Drawable.Icon);
                    break;
            }

            // A null action still gives a clickable icon, and clicking it shows a translated
            // not-implemented alert.
            if (onClick == null)
            {
                btn.Click += (sender, e) =>
                    ViewModel.ShowAlert("NotImplemented".Translate());
            }
            else
            {
                btn.Click += (sender, e) => onClick();
            }

            return btn;
        }

        //TextView below the action image buttons for the upper menu
        private TextView CreateActionTextView(string text, Action onClick, int height, int width, int weight, int resourceId)
        {
            var param = new LinearLayout.LayoutParams(width, height, weight);
            param.SetMargins(0, 0, 0, 0);

            var txtView = new TextView(new ContextThemeWrapper(this, resourceId), null, resourceId)
            {
                LayoutParameters = param,
                Gravity = GravityFlags.Center,
                Text = text
            };

            // Same null fallback as the icon, so the icon and label of a column respond alike.
            if (onClick == null)
            {
                txtView.Click += (sender, e) =>
                    ViewModel.ShowAlert("NotImplemented".Translate());
            }
            else
            {
                txtView.Click += (sender, e) => onClick();
            }

            return txtView;
        }
        
        //Button for the ordertype container
        private Button CreateActionButton(string text, Action onClick, int height, int width, int weight, int resourceId)
        {
            var param = new LinearLayout.LayoutParams(width, height, weight);
            param.SetMargins(0, 0, 0, 0);

            // Callers pass untranslated names, and the text is translated here.
            var btn = new Button(new ContextThemeWrapper(this, resourceId), null, resourceId)
            {
                LayoutParameters = param,
                Text = text.Translate()
            };
            
            btn.Click += (sender, e) => onClick();

            return btn;
        }
        
        /// <summary>
        /// In case of limited space
        /// Create LinearLayout for 'More' button.
        /// </summary>
        /// <param name="listButtons">
        /// List of buttons that did not have place in left encasement.
        /// </param>
        /// <param name="height">Height of button</param>
        /// <param name="resourceId">Id of resource</param>
        /// <param name="img">Displayed image</param>
        private LinearLayout CreateMoreLinearLayout(List<CommandAction> listButtons,
                                                    int height,
                                                    int resourceId, int img,
                                                    int screenwidth, int amountIcons)
        {
            // Same vertical icon-over-label shape as GetImageLinearLayout, so the More column
            // lines up with the other icons.
            var linLayout = new LinearLayout(new ContextThemeWrapper(this, resourceId))
            {
                Orientation = Orientation.Vertical
            };

            // Same width share as the other icon columns, so the More column takes exactly one
            // slot.
            var pBtn = new LinearLayout.LayoutParams((screenwidth / amountIcons), _imageBtnHeight, 1)
            {
                Gravity = GravityFlags.Center
            };
            pBtn.SetMargins(10, 20, 0, 0);

            var moreButton = new ImageButton(new ContextThemeWrapper(this, resourceId), null, resourceId);

            moreButton.SetScaleType(ImageView.ScaleType.Center);
            moreButton.SetImageResource(img);
            moreButton.LayoutParameters = pBtn;

            // All overflow actions are listed from index 0, each row twice the label height, and a
            // choice runs ViewModel.ExecuteCommand. The credit-card entry never lands here because
            // it is placed among the visible actions before the loop.
            var bottomSheet = CreateBottomSheetDialog(listButtons, async action => await ViewModel.ExecuteCommand(action), 0, height * 2, Resource.Style.MoreButtonStyle);

            moreButton.Click += (sender, e) => { bottomSheet.Show(); };

            linLayout.AddView(moreButton);

            var pTv = new LinearLayout.LayoutParams((screenwidth / amountIcons), height, 1)
            {
            };
            pTv.SetMargins(0, 0, 0, 0);

            var moreText = new TextView(new ContextThemeWrapper(this, Resource.Style.dynamic_button_custom_textview), null, Resource.Style.dynamic_button_custom_textview)
            {
                LayoutParameters = pTv,
                Gravity = GravityFlags.Center,
                Text = "More".Translate()
            };

            linLayout.AddView(moreText);

            return linLayout;
        }

        /// <summary>
        /// A square button, size pixels on each side, with 10 dp padding so the icon is scaled to
        /// fit inside.
        /// </summary>
        private ImageButton CreateMoreButton(int size, int resourceId, int img)
        {
            var imgPadd = this.DpToPx(10);

            var p = new LinearLayout.LayoutParams(size, size);
            p.SetMargins(0, 0, 0, 0);

            var btn = new ImageButton(new ContextThemeWrapper(this, resourceId), null, resourceId);

            btn.SetScaleType(ImageView.ScaleType.FitCenter);
            btn.SetImageResource(img);
            btn.SetPadding(imgPadd, imgPadd, imgPadd, imgPadd);

            btn.LayoutParameters = p;

            return btn;
        }

        /// <summary>
        /// Builds a dialog that lists the source items from startIndex on as full-width buttons of
        /// the given height, labelled with their Name. When all rows fit within the screen height,
        /// the list is used directly at its exact height; otherwise it is wrapped in a scroll view
        /// that fills the dialog. Example: three remaining items at 90 px need 270 px, which fits,
        /// so no scroll view is used.
        /// </summary>
        private BottomSheetDialog CreateBottomSheetDialog<TObject>(List<TObject> source, Action<TObject> onClick, int startIndex, int height, int resourceId) where TObject : IDisplayable
        {
            var sv = new ScrollView(this);
            var ll = new LinearLayout(this);

            var screenHeight = this.GetScreenHeight();
            var totalHeight = height * (source.Count - startIndex);

            if (screenHeight > totalHeight)
            {
                // -1 is MatchParent, so the list spans the full width.
                ll.LayoutParameters = new LinearLayout.LayoutParams(-1, totalHeight);
            }
            else
            {
                sv.LayoutParameters = new FrameLayout.LayoutParams(-1, -1);
                ll.LayoutParameters = new LinearLayout.LayoutParams(-1, -1);
                sv.AddView(ll);
            }

            ll.Orientation = Orientation.Vertical;

            for (var i = startIndex; i < source.Count; i++)
            {
                var obj = source[i];

                // obj is a per-iteration local, so each button passes its own item to onClick.
                var btn = CreateActionButton(source[i].Name, () => onClick(obj), height, -1, 0, resourceId);

                ll.AddView(btn);
            }

            var bottomSheet = new BottomSheetDialog(this);

            //Set dialog at the bottom
            bottomSheet.Window.Attributes.Gravity = GravityFlags.Bottom;

            //Dim the content behind the dialog
            bottomSheet.Window.AddFlags(WindowManagerFlags.DimBehind);

            if (screenHeight > totalHeight)
            {
                bottomSheet.SetContentView(ll, new LinearLayout.LayoutParams(-1, totalHeight));
            }
            else
            {
                bottomSheet.SetContentView(sv, new LinearLayout.LayoutParams(-1, -1));
            }

            return bottomSheet;
        }

        #region Map methods

        /// <summary>
        /// Looks up the map control in the current layout, hands it to the view model and
        /// subscribes to its touches. It must run again after every SetContentView, because the
        /// previous control belongs to the replaced layout.
        /// </summary>
        private void LoadMapTouchEvent()
        {
            _mapControl = FindViewById<CustomerLocationMap>(Resource.Id.locationMapControl);
            ViewModel.MapControl = _mapControl;

            _mapControl.Touch += MapControlTouch;
        }

        private void MapControlTouch(object sender, View.TouchEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// Marks the location information visible on the view model and, when the view model has a
        /// map, puts it into the control found by LoadMapTouchEvent.
        /// </summary>
        protected override void LoadLocationInfo()
        {
            ViewModel.LocationInformationVisible = true;

            if (ViewModel.LocationMap != null)
            {
                _mapControl.Map = ViewModel.LocationMap;
            }
        }
    }
}
