namespace Ixrono.App4Sales.Client.Droid
{
    public partial class Resource
    {
        public partial class Animation
        {
            public const int slide_left = 2131034112;
        }

        public partial class Attribute
        {
            public const int MvxBind = 2130771968;
            public const int MvxItemTemplate = 2130771969;
        }

        public partial class Boolean
        {
            public const int isTablet = 2131296256;
        }

        public partial class Color
        {
            public const int A4S_Black = 2131099648;
            public const int A4S_MandatoryIndicator = 2131099649;
            public const int A4S_PrimaryColor = 2131099650;
            public const int A4S_PrimaryColorLight = 2131099651;
            public const int A4S_SwitchThumbUnchecked = 2131099652;
            public const int A4S_SwitchTrackUnchecked = 2131099653;
            public const int cell_hilight = 2131099654;
            public const int cell_selected = 2131099655;
            public const int transparent = 2131099656;
        }

        public partial class Drawable
        {
            public const int A4SEditTextBackground = 2130837504;
            public const int A4SMandatoryTextBackground = 2130837505;
            public const int applyfilter_off = 2130837506;
            public const int applyfilter_on = 2130837507;
            public const int baseline_keyboard_arrow_down_white_18pt = 2130837508;
            public const int baseline_keyboard_arrow_up_white_18pt = 2130837509;
            public const int bg6 = 2130837510;
            public const int button_contact_invert = 2130837511;
            public const int button_credit_card_invert = 2130837512;
            public const int button_location_invert = 2130837513;
            public const int button_more_action = 2130837514;
            public const int button_order_invert = 2130837515;
            public const int cell_divider = 2130837516;
            public const int divider = 2130837517;
            public const int ic_admin = 2130837518;
            public const int ic_camera = 2130837519;
            public const int ic_cancel_accent = 2130837520;
            public const int ic_cart = 2130837521;
            public const int ic_check_circle_outline_accent = 2130837522;
            public const int ic_database = 2130837523;
            public const int ic_empty_check_box_48dp = 2130837524;
            public const int ic_fill_check_box_48dp = 2130837525;
            public const int ic_help_accent = 2130837526;
            public const int ic_item = 2130837527;
            public const int ic_local_offer_black_24dp = 2130837528;
            public const int ic_menu = 2130837529;
            public const int ic_order = 2130837530;
            public const int ic_perm_calc_white_24dp = 2130837531;
            public const int ic_quotation = 2130837532;
            public const int ic_role = 2130837533;
            public const int ic_shopping_basket = 2130837534;
            public const int Icon = 2130837535;
            public const int icon_info_black_24dp = 2130837536;
            public const int ImageSelectDefaultSelector = 2130837537;
            public const int ImageSelectSelector = 2130837538;
            public const int Launcher = 2130837539;
            public const int LogoExtraSmall = 2130837540;
            public const int matrixCellBackgroundTemplate = 2130837541;
            public const int matrixCellRightTemplate = 2130837542;
            public const int matrixCellSelectedBackgroundTemplate = 2130837543;
            public const int menu_icon = 2130837544;
            public const int toggle_list = 2130837545;
            public const int toggle_tile = 2130837546;
            public const int torch = 2130837547;
            public const int torch_on = 2130837548;
        }

        public partial class Id
        {
            public const int AddItemPerOrderType = 2131165254;
            public const int AddNewItem = 2131165184;
            public const int AddScanButtonToMenu = 2131165283;
            public const int AllowMultipleOrderTypes = 2131165271;
            public const int AlwaysOpenOrderAfterCustomerSelected = 2131165284;
            public const int ChildrenRecyclerView = 2131165338;
            public const int ContinuousScanning = 2131165278;
            public const int DefaultOrderType = 2131165287;
            public const int DisableOrderDate = 2131165285;
            public const int DiscountOnBackofficePrice = 2131165282;
            public const int DistanceForNearbyCustomers = 2131165270;
            public const int DontDeviateFromPackageSize = 2131165246;
            public const int FreeFieldValue = 2131165295;
            public const int HScrollView = 2131165336;
            public const int HeadersLayout = 2131165337;
            public const int HideFreeFieldsOnItemView = 2131165257;
            public const int HideMatrixDescription = 2131165247;
            public const int HidePricesInCatalog = 2131165253;
            public const int ImageHolder = 2131165299;
            public const int ItemDescriptionInCustomerLanguage = 2131165256;
            public const int LeftBorder = 2131165340;
            public const int LoadDataFromServer = 2131165261;
            public const int LoadPricesFromBackofficeOnOrderView = 2131165281;
            public const int LockApp4Sales = 2131165267;
            public const int MenuCustomer = 2131165189;
            public const int OnlineMode = 2131165260;
            public const int OrderLinesRecyclerView = 2131165244;
            public const int OrderTotalsVisible = 2131165276;
            public const int PdfType = 2131165288;
            public const int Quantity = 2131165341;
            public const int RecyclerView = 2131165293;
            public const int Reference = 2131165289;
            public const int RetourScanning = 2131165279;
            public const int SalesPrice = 2131165342;
            public const int SelectedLanguage = 2131165265;
            public const int SelectedTilesForCatalogLandscape = 2131165259;
            public const int SelectedTilesForCatalogPortrait = 2131165258;
            public const int SendOfflineCustomerNotes = 2131165262;
            public const int SendOfflineNewCustomers = 2131165263;
            public const int ShippingCostsEnabled = 2131165272;
            public const int ShowAmountOfItemsInstead = 2131165273;
            public const int ShowMoodPictureName = 2131165268;
            public const int ShowNextDeliveryDates = 2131165250;
            public const int ShowOfflineNewCustomers = 2131165264;
            public const int ShowPopupWhenAddingItemToOrder = 2131165255;
            public const int ShowPricesIncludingVat = 2131165252;
            public const int ShowStock = 2131165248;
            public const int ShowStockAmount = 2131165249;
            public const int SkipManualPricesWhileLoadingBackofficePrices = 2131165280;
            public const int SortItemCodeNumeric = 2131165269;
            public const int Sorting = 2131165193;
            public const int Stock = 2131165343;
            public const int StockIndicatorVisibleInCatalog = 2131165251;
            public const int StockLabel = 2131165345;
            public const int StockLine = 2131165347;
            public const int UseCameraScanner = 2131165277;
            public const int UseDeliveryDate = 2131165286;
            public const int UseExternalPdfViewer = 2131165266;
            public const int UseMobileView = 2131165275;
            public const int UsePurchasePackageSize = 2131165245;
            public const int VatEnabled = 2131165274;
            public const int addButton = 2131165301;
            public const int addToBasketButton = 2131165344;
            public const int addToOrder = 2131165315;
            public const int attachmentName = 2131165303;
            public const int attachments = 2131165319;
            public const int attachmentsHeader = 2131165318;
            public const int attachmentsList = 2131165226;
            public const int barcodeNotFound = 2131165231;
            public const int btnCancelSignature = 2131165360;
            public const int btnSaveSignature = 2131165358;
            public const int btnSignatureClear = 2131165359;
            public const int btnSort = 2131165199;
            public const int btnToggle = 2131165197;
            public const int btnTop = 2131165198;
            public const int btn_filter_back = 2131165320;
            public const int btn_no_filter = 2131165321;
            public const int businesscard_image = 2131165225;
            public const int buttonFooter = 2131165312;
            public const int buttonFooterAction = 2131165313;
            public const int button_container = 2131165236;
            public const int cancelButton = 2131165217;
            public const int clearButton = 2131165302;
            public const int clearInstructions = 2131165369;
            public const int code = 2131165346;
            public const int content = 2131165307;
            public const int coorinatorLayoutTab = 2131165353;
            public const int customerFormContent = 2131165196;
            public const int delete = 2131165380;
            public const int description = 2131165207;
            public const int detailsButton = 2131165216;
            public const int discountField = 2131165213;
            public const int doneButton = 2131165218;
            public const int edit = 2131165381;
            public const int editTextBarcode = 2131165373;
            public const int expandCollapseImage = 2131165305;
            public const int flexboxLayout = 2131165370;
            public const int footer = 2131165310;
            public const int footer_bottom_image = 2131165332;
            public const int frameLayout = 2131165377;
            public const int freeFieldsHeader = 2131165317;
            public const int generic_view_back_button = 2131165185;
            public const int group = 2131165297;
            public const int groupLabel = 2131165304;
            public const int groupName = 2131165296;
            public const int header = 2131165242;
            public const int headerRow = 2131165243;
            public const int image = 2131165330;
            public const int img_filter_button = 2131165200;
            public const int infoButton = 2131165334;
            public const int instruction = 2131165214;
            public const int itemCode = 2131165206;
            public const int itemImage = 2131165298;
            public const int item_detail_actions_container = 2131165235;
            public const int item_details_container = 2131165232;
            public const int iv_ToolbarImage = 2131165222;
            public const int keypad = 2131165339;
            public const int layoutTable = 2131165352;
            public const int layout_cameraView = 2131165227;
            public const int linearLayout = 2131165368;
            public const int linearLayoutWithData = 2131165367;
            public const int list = 2131165238;
            public const int listLayout = 2131165202;
            public const int listPopup = 2131165240;
            public const int locationMapControl = 2131165237;
            public const int lockUnlockCustomers = 2131165187;
            public const int lockunlock = 2131165186;
            public const int login_administration = 2131165324;
            public const int login_auth = 2131165327;
            public const int login_demo = 2131165328;
            public const int login_password = 2131165326;
            public const int login_username = 2131165325;
            public const int lstNavigation = 2131165224;
            public const int lyoutFreeFields = 2131165290;
            public const int lyout_NextDeliveryDates = 2131165292;
            public const int lyout_Stock = 2131165291;
            public const int map = 2131165239;
            public const int matrixImage = 2131165333;
            public const int menu_Catalog = 2131165386;
            public const int menu_addition_image_left = 2131165331;
            public const int menu_camera = 2131165390;
            public const int menu_createNew = 2131165392;
            public const int menu_customerDashboard = 2131165385;
            public const int menu_edit = 2131165387;
            public const int menu_filter = 2131165393;
            public const int menu_lock = 2131165388;
            public const int menu_nearbyCustomersLocationButton = 2131165391;
            public const int menu_openOrder = 2131165384;
            public const int menu_orders_list_orders_sendall = 2131165188;
            public const int menu_search = 2131165382;
            public const int menu_send = 2131165383;
            public const int menu_unlock = 2131165389;
            public const int minus = 2131165208;
            public const int name = 2131165294;
            public const int nav_administration = 2131165223;
            public const int nearbyCustomers = 2131165190;
            public const int no_item_active = 2131165230;
            public const int offlineCustomerList = 2131165349;
            public const int open_catalog = 2131165191;
            public const int orderDateIcon = 2131165205;
            public const int orderDateText = 2131165215;
            public const int orderDiscount = 2131165371;
            public const int orderLinesContentFrame = 2131165350;
            public const int orderTypeTabs = 2131165354;
            public const int orderTypes = 2131165366;
            public const int orderlinesCountLabel = 2131165195;
            public const int overlay = 2131165228;
            public const int packageSize = 2131165314;
            public const int picture = 2131165348;
            public const int plus = 2131165210;
            public const int price = 2131165300;
            public const int priceField = 2131165212;
            public const int priceValue = 2131165211;
            public const int productList = 2131165203;
            public const int propertiesTable = 2131165306;
            public const int quantity = 2131165311;
            public const int quantityField = 2131165209;
            public const int recyclerView = 2131165329;
            public const int recyclerview = 2131165323;
            public const int savedOrdersContent = 2131165375;
            public const int savedOrdersTabs = 2131165376;
            public const int searchButton = 2131165374;
            public const int send = 2131165192;
            public const int settingsTab = 2131165356;
            public const int settings_pager = 2131165355;
            public const int signatureView = 2131165357;
            public const int sortOptions = 2131165361;
            public const int sourceList = 2131165241;
            public const int stockHeader = 2131165316;
            public const int stockIndicator = 2131165309;
            public const int sync_error = 2131165363;
            public const int sync_groups = 2131165364;
            public const int sync_progress = 2131165362;
            public const int sync_start = 2131165365;
            public const int tabSelectorPager = 2131165351;
            public const int tabs = 2131165233;
            public const int takePictureButton = 2131165378;
            public const int thumbnail = 2131165308;
            public const int tilesLayout = 2131165201;
            public const int toggleFlash = 2131165229;
            public const int toolbar = 2131165219;
            public const int toolbar_subtitle = 2131165221;
            public const int toolbar_title = 2131165220;
            public const int touchLayout = 2131165335;
            public const int tvDate = 2131165204;
            public const int txt_nofilter_found = 2131165322;
            public const int updateDiscountButton = 2131165372;
            public const int viewPager = 2131165234;
            public const int view_customer_dashboard = 2131165194;
            public const int webView = 2131165379;
        }

        public partial class Layout
        {
            public const int action_order_count = 2130968576;
            public const int activity_add_new_customer = 2130968577;
            public const int activity_catalog = 2130968578;
            public const int add_customer_note = 2130968579;
            public const int AddToOrderView = 2130968580;
            public const int appbar_menu_layout = 2130968581;
            public const int AR_Check = 2130968582;
            public const int attachment_list = 2130968583;
            public const int CameraScanner = 2130968584;
            public const int CatalogTileAdapter = 2130968585;
            public const int CatalogTileDouble = 2130968586;
            public const int CatalogTileSingle = 2130968587;
            public const int control_sort2_option = 2130968588;
            public const int custom_dialog = 2130968589;
            public const int customer_details_view = 2130968590;
            public const int customers_view = 2130968591;
            public const int dialog_message_view = 2130968592;
            public const int fillerSideBar = 2130968593;
            public const int flexible_list = 2130968594;
            public const int flexible_list_item_grid_image = 2130968595;
            public const int flexible_list_item_grid_text = 2130968596;
            public const int frag_cataloglines = 2130968597;
            public const int frag_cataloglines_mobile = 2130968598;
            public const int frag_settings_catalog = 2130968599;
            public const int frag_settings_connection = 2130968600;
            public const int frag_settings_general = 2130968601;
            public const int frag_settings_order = 2130968602;
            public const int fragment_item_detail_scan = 2130968603;
            public const int fragment_item_detail_stock = 2130968604;
            public const int fragment_orders_list = 2130968605;
            public const int free_field = 2130968606;
            public const int inc_customer_section_field = 2130968607;
            public const int inc_scanned_item = 2130968608;
            public const int inc_sort_option = 2130968609;
            public const int item_attachment = 2130968610;
            public const int item_navigation = 2130968611;
            public const int item_newcustomer_group = 2130968612;
            public const int item_newcustomer_groupcollapsable = 2130968613;
            public const int item_order_currency_mobile_row = 2130968614;
            public const int item_order_line_column_text = 2130968615;
            public const int item_order_line_row_info = 2130968616;
            public const int item_order_type_quantity = 2130968617;
            public const int item_sync_group = 2130968618;
            public const int item_tile = 2130968619;
            public const int item_tile_column = 2130968620;
            public const int ItemDetailsView = 2130968621;
            public const int label_header = 2130968622;
            public const int layout_list_row_itemselection = 2130968623;
            public const int layout_single_selection_popup = 2130968624;
            public const int LoadDataFromServerView = 2130968625;
            public const int lock_app4sales = 2130968626;
            public const int Login = 2130968627;
            public const int Lookbook = 2130968628;
            public const int LookbookTile = 2130968629;
            public const int Main = 2130968630;
            public const int Matrix = 2130968631;
            public const int MatrixCell = 2130968632;
            public const int MatrixChild = 2130968633;
            public const int MatrixHeader = 2130968634;
            public const int MoodPicture = 2130968635;
            public const int new_customer_offline_selection = 2130968636;
            public const int new_entity_details = 2130968637;
            public const int order_lines = 2130968638;
            public const int OrderChangeContactView = 2130968639;
            public const int OrderChangeDeliveryAddressView = 2130968640;
            public const int OrderCreateContactView = 2130968641;
            public const int OrderCreateDeliveryAddressView = 2130968642;
            public const int OrderLines_CellImage = 2130968643;
            public const int OrderNotes = 2130968644;
            public const int OrderView = 2130968645;
            public const int registration = 2130968646;
            public const int Setting_EditAdministration = 2130968647;
            public const int SettingsView = 2130968648;
            public const int signature = 2130968649;
            public const int sorting_popup = 2130968650;
            public const int Spinner_DropdownItem = 2130968651;
            public const int Spinner_Item = 2130968652;
            public const int spinner_item_code = 2130968653;
            public const int spinner_item_display_name = 2130968654;
            public const int spinner_item_name = 2130968655;
            public const int SynchronizationView = 2130968656;
            public const int view_add_to_multiple_order_type = 2130968657;
            public const int view_administrations = 2130968658;
            public const int view_credit_card = 2130968659;
            public const int view_credit_card_form = 2130968660;
            public const int view_edit_multi_order_lines = 2130968661;
            public const int view_nearby_customers = 2130968662;
            public const int view_order_attachments = 2130968663;
            public const int view_orders_orderoptions = 2130968664;
            public const int view_orders_restoreorder = 2130968665;
            public const int view_orders_storeorder = 2130968666;
            public const int view_picture = 2130968667;
            public const int view_scan_barcode = 2130968668;
            public const int view_send_orders_progress = 2130968669;
            public const int view_stored_orders = 2130968670;
            public const int view_take_picture = 2130968671;
            public const int WebView = 2130968672;
        }

        public partial class Menu
        {
            public const int action_menu = 2131427328;
            public const int view = 2131427329;
        }

        public partial class Mipmap
        {
            public const int popup_filter = 2130903040;
            public const int popup_filter_open_filters_badge = 2130903041;
        }

        public partial class String
        {
            public const int add_to_order = 2131230729;
            public const int administration = 2131230723;
            public const int app_name = 2131230720;
            public const int barcode = 2131230738;
            public const int cancel = 2131230735;
            public const int clear = 2131230740;
            public const int clear_instructions = 2131230737;
            public const int close_drawer = 2131230722;
            public const int demo = 2131230727;
            public const int details = 2131230734;
            public const int discount = 2131230732;
            public const int done = 2131230736;
            public const int instruction = 2131230733;
            public const int login = 2131230726;
            public const int open_drawer = 2131230721;
            public const int password = 2131230725;
            public const int price = 2131230731;
            public const int search = 2131230739;
            public const int stock = 2131230730;
            public const int synchronize = 2131230728;
            public const int username = 2131230724;
        }

        public partial class Style
        {
            public const int A4STextView = 2131361792;
            public const int MoreButtonStyle = 2131361796;
            public const int Theme_Splash = 2131361797;
            public const int Theme_Transparent = 2131361798;
            public const int Theme_TransparentFull = 2131361799;
            public const int dynamic_button = 2131361793;
            public const int dynamic_button_custom = 2131361794;
            public const int dynamic_button_custom_textview = 2131361795;
        }
    }
}
