/*
 * Holds text keys as public string constants. All but four take their value from nameof, so each
 * value equals its own identifier; for example, Refresh holds "Refresh". Because the values are
 * const, they are copied into every assembly that uses them at compile time, so changing one means
 * rebuilding those assemblies. All constants sit in the single General region.
 */
namespace Ixrono.App4Sales.Client.Models
{
    /// <summary>
    /// A static class cannot be instantiated, so it only groups these constants.
    /// </summary>
    public static class Text
    {
        #region General

        /// <summary>
        /// nameof is evaluated at compile time, so renaming Refresh also changes its stored string.
        /// Code that holds the literal "Refresh" instead of the constant would not follow the
        /// rename.
        /// </summary>
        public const string Refresh = nameof(Refresh);

        public const string Error = nameof(Error);

        public const string Loading = nameof(Loading);

        public const string Cancel = nameof(Cancel);

        /// <summary>
        /// Value is "OK", upper case exactly as the identifier; ordinal string comparison is
        /// case-sensitive, so "Ok" would not equal it.
        /// </summary>
        public const string OK = nameof(OK);

        public const string WrongUsernamePasswordMessage = nameof(WrongUsernamePasswordMessage);

        public const string HasNoConnectivity = nameof(HasNoConnectivity);

        /// <summary>
        /// Same text as SyncStatus.Skipped, so SyncStatus.Skipped.ToString() equals this value; the
        /// same holds for Running and Done here and Saving further down.
        /// </summary>
        public const string Skipped = nameof(Skipped);

        public const string Running = nameof(Running);

        /// <summary>
        /// Home, Settings, Customers, Order, Catalog, StoredOrders, Scan, Search and Camera share
        /// their text with A4SIcon members of the same name.
        /// </summary>
        public const string Home = nameof(Home);

        public const string Settings = nameof(Settings);

        public const string Done = nameof(Done);

        /// <summary>
        /// Items, Customers, Dashboards, ItemPictures and MoodPictures match SyncGroup member
        /// names, so those SyncGroup values give these keys through ToString(); SyncGroup.None has
        /// no constant here.
        /// </summary>
        public const string Items = nameof(Items);

        public const string Customers = nameof(Customers);

        public const string UserProfile = nameof(UserProfile);

        public const string Matrix = nameof(Matrix);

        public const string ItemClasses = nameof(ItemClasses);

        public const string StopSynchronizationMessage = nameof(StopSynchronizationMessage);

        public const string StopSynchronizationTitle = nameof(StopSynchronizationTitle);

        public const string HasErrors = nameof(HasErrors);

        public const string AdministrationNameMustBeFilledIn = nameof(AdministrationNameMustBeFilledIn);

        public const string UsernameOrPasswordNotFilledIn = nameof(UsernameOrPasswordNotFilledIn);

        public const string Order = nameof(Order);
        
        public const string Invoice = nameof(Invoice);

        public const string PaymentConditions = nameof(PaymentConditions);

        public const string PriceLists = nameof(PriceLists);

        public const string Dashboards = nameof(Dashboards);

        public const string UserSettings = nameof(UserSettings);

        public const string ItemPictures = nameof(ItemPictures);

        public const string MoodPictures = nameof(MoodPictures);

        public const string Lookbooks = nameof(Lookbooks);

        public const string FreeFields = nameof(FreeFields);

        public const string CouldNotLoadCustomerDetails = nameof(CouldNotLoadCustomerDetails);

        /// <summary>
        /// No two constants in the class share a value: each nameof key is a distinct identifier,
        /// and none of the four literals repeats one of them.
        /// </summary>
        public const string LoadingAdministrationData = nameof(LoadingAdministrationData);

        /// <summary>
        /// Differs from LoadingAdministrationData only by the A4C suffix; the two are separate keys
        /// with separate values.
        /// </summary>
        public const string LoadingAdministrationDataA4C = nameof(LoadingAdministrationDataA4C);

        public const string DeleteAdministration = nameof(DeleteAdministration);

        public const string AddAdministration = nameof(AddAdministration);

        public const string EditAdministration = nameof(EditAdministration);

        public const string ReplaceOrderType = nameof(ReplaceOrderType);

        public const string ReplaceCustomer = nameof(ReplaceCustomer);

        public const string MultipleOrdersOpenError = nameof(MultipleOrdersOpenError);

        public const string DeleteOrderType = nameof(DeleteOrderType);

        public const string DeleteOrderTypeTitle = nameof(DeleteOrderTypeTitle);

        public const string NoOrderTypeFound = nameof(NoOrderTypeFound);

        public const string Catalog = nameof(Catalog);

        /// <summary>
        /// Value is "LookBook" with an upper-case B, while A4SIcon.Lookbook and the Lookbooks
        /// constant use a lower-case b, so an ordinal comparison between them does not match.
        /// </summary>
        public const string LookBook = nameof(LookBook);

        public const string PdfViewerNotInstalled = nameof(PdfViewerNotInstalled);

        public const string RemoveOrderLineMessage = nameof(RemoveOrderLineMessage);

        /// <summary>
        /// CompletedOrders, IncompleteOrders, DeletedOrders, StoredOrders and SentOrders are
        /// OrderStatus names plus an Orders suffix; for example, Deleted plus "Orders" gives
        /// "DeletedOrders". For Incomplete and Sent, the aliases leave it unspecified which name
        /// ToString returns.
        /// </summary>
        public const string CompletedOrders = nameof(CompletedOrders);

        public const string IncompleteOrders = nameof(IncompleteOrders);
        
        public const string DeletedOrders = nameof(DeletedOrders);

        public const string StoredOrders = nameof(StoredOrders);

        public const string SentOrders = nameof(SentOrders);

        public const string NoCustomerSelected = nameof(NoCustomerSelected);

        public const string OrderNotSaved = nameof(OrderNotSaved);

        public const string RestoreOrderNotAllowed = nameof(RestoreOrderNotAllowed);

        public const string DeleteOrderFailed = nameof(DeleteOrderFailed);

        public const string StoreOrder = nameof(StoreOrder);

        /// <summary>
        /// Value is "Complete", not "Completed", so it differs from
        /// OrderStatus.Completed.ToString(), while Incomplete below matches its enum name.
        /// </summary>
        public const string Complete = nameof(Complete);

        /// <summary>
        /// OrderStatus.Incomplete and OrderStatus.Stored share value 1, so ToString on that value
        /// may return "Stored" instead of this key.
        /// </summary>
        public const string Incomplete = nameof(Incomplete);

        public const string NoOrderNumberReceived = nameof(NoOrderNumberReceived);

        public const string NoOrderSelected = nameof(NoOrderSelected);

        public const string OrderSendSuccessful = nameof(OrderSendSuccessful);

        public const string ConfirmSendOrder = nameof(ConfirmSendOrder);

        public const string ConfirmSendCompletedOrders = nameof(ConfirmSendCompletedOrders);

        public const string AccessDeniedAll = nameof(AccessDeniedAll);

        public const string SendingOrder = nameof(SendingOrder);

        public const string ExtraInfo = nameof(ExtraInfo);

        public const string BackofficeError = nameof(BackofficeError);

        public const string CreateCopyOfSentOrder = nameof(CreateCopyOfSentOrder);

        public const string NoOrderLines = nameof(NoOrderLines);

        public const string SendOrderTitle = nameof(SendOrderTitle);

        public const string ConfirmSendAllOrders = nameof(ConfirmSendAllOrders);

        public const string SendAllOrdersTitle = nameof(SendAllOrdersTitle);

        public const string DeleteTitle = nameof(DeleteTitle);

        public const string CopyTitle = nameof(CopyTitle);

        public const string UnknownError = nameof(UnknownError);

        public const string CouldNotLoadCatalog = nameof(CouldNotLoadCatalog);

        public const string CouldNotDeleteOrder = nameof(CouldNotDeleteOrder);

        public const string DiscountPercentage = nameof(DiscountPercentage);

        public const string Discount = nameof(Discount);

        public const string General = nameof(General);

        public const string Connection = nameof(Connection);

        public const string FunctionNotImplemented = nameof(FunctionNotImplemented);

        public const string NotImplemented = nameof(NotImplemented);

        public const string ItemNotFound = nameof(ItemNotFound);

        public const string SearchText = nameof(SearchText);

        public const string Clear = nameof(Clear);

        public const string NoFiltersFound = nameof(NoFiltersFound);

        public const string ServerConnectionFailed = nameof(ServerConnectionFailed);

        public const string CurrentServerConnectionFailed = nameof(CurrentServerConnectionFailed);

        public const string Yes = nameof(Yes);

        public const string No = nameof(No);

        public const string NoTitle = nameof(NoTitle);

        public const string CouldNotLoadMoodPicture = nameof(CouldNotLoadMoodPicture);

        public const string FreeField = nameof(FreeField);

        public const string DateCreated = nameof(DateCreated);

        /// <summary>
        /// Description, Price, ItemCode, Instruction, LineNumber and Total share their text with
        /// IOrderLine property names, so nameof(IOrderLine.Price) equals Text.Price.
        /// </summary>
        public const string Description = nameof(Description);

        public const string Price = nameof(Price);

        public const string ItemCode = nameof(ItemCode);

        public const string OrderDate = nameof(OrderDate);

        public const string BarcodeNotFound = nameof(BarcodeNotFound);

        public const string NewSignatureRequired = nameof(NewSignatureRequired);

        public const string Signature = nameof(Signature);

        public const string Stock = nameof(Stock);

        public const string NoSubject = nameof(NoSubject);

        public const string Notes = nameof(Notes);

        public const string CustomerNoteNotFound = nameof(CustomerNoteNotFound);

        public const string SelectOrderDate = nameof(SelectOrderDate);

        /// <summary>
        /// Value is the literal "CustomerNoteNotSave", one letter shorter than the identifier, and
        /// renaming the constant does not change it.
        /// </summary>
        public const string CustomerNoteNotSaved = "CustomerNoteNotSave";

        public const string CustomerNoteNotSend = nameof(CustomerNoteNotSend);

        public const string OfflineCustomerNotes = nameof(OfflineCustomerNotes);

        public const string ShowNumberOf = nameof(ShowNumberOf);

        /// <summary>
        /// Literal with a space, "Available Stock", so unlike the nameof keys its value is neither
        /// a valid identifier nor the constant's name.
        /// </summary>
        public const string AvailableStock = "Available Stock";

        public const string OfflineModeEnabled = nameof(OfflineModeEnabled);
        
        /// <summary>
        /// Literal "In stock", with a space and a lower-case s; it stays fixed if the constant is
        /// renamed.
        /// </summary>
        public const string InStock = "In stock";

        public const string Instruction = nameof(Instruction);

        public const string LoadPricesFromBackoffice = nameof(LoadPricesFromBackoffice);

        /// <summary>
        /// Scan and Camera reuse A4SIcon names, while AccessDeniedCamera and NoCameraAvailable are
        /// separate keys with no icon counterpart.
        /// </summary>
        public const string Scan = nameof(Scan);

        public const string AccessDeniedCamera = nameof(AccessDeniedCamera);

        public const string ShowItemDetails = nameof(ShowItemDetails);

        public const string StockSettings = nameof(StockSettings);

        public const string ItemsRemovedFromOrder = nameof(ItemsRemovedFromOrder);

        public const string OrderConfirmationDisabled = nameof(OrderConfirmationDisabled);

        public const string OrderConfirmationNotAvailable = nameof(OrderConfirmationNotAvailable);
        
        public const string LicenseExpired = nameof(LicenseExpired);

        public const string AddOutstandingItemToOrder = nameof(AddOutstandingItemToOrder);

        public const string Add = nameof(Add);

        public const string RequestedFieldsError = nameof(RequestedFieldsError);
        
        public const string TAndCError = nameof(TAndCError);

        public const string NoCameraAvailable = nameof(NoCameraAvailable);

        public const string Saving = nameof(Saving);

        public const string OrderHistory = nameof(OrderHistory);

        public const string Orders = nameof(Orders);

        public const string OrdersWithCount = nameof(OrdersWithCount);

        public const string OrdersSentFromDevice = nameof(OrdersSentFromDevice);

        public const string HistoryFor = nameof(HistoryFor);

        public const string Attachments = nameof(Attachments);

        public const string CouldNotOpenAttachment = nameof(CouldNotOpenAttachment);

        public const string BusyLoadingOnlineCustomerDetails = nameof(BusyLoadingOnlineCustomerDetails);

        public const string CopyOrder = nameof(CopyOrder);

        public const string AlreadyItemsOnOrder = nameof(AlreadyItemsOnOrder);

        public const string CouldNotSetCustomer = nameof(CouldNotSetCustomer);

        public const string NewCustomer = nameof(NewCustomer);

        public const string MandatoryFieldsNotFilledIn = nameof(MandatoryFieldsNotFilledIn);

        public const string CouldNotSaveCustomer = nameof(CouldNotSaveCustomer);

        public const string ChangesAreLost = nameof(ChangesAreLost);

        public const string CustomerNotSend = nameof(CustomerNotSend);

        public const string PasswordDoesNotMatch = nameof(PasswordDoesNotMatch);

        /// <summary>
        /// Matches the name of the OrderStatus.SendToBackoffice alias, but that value is 3, shared
        /// with Sent and OrdersSend, so its ToString may yield another name.
        /// </summary>
        public const string SendToBackoffice = nameof(SendToBackoffice);

        public const string SendOfflineChangedCustomers = nameof(SendOfflineChangedCustomers);

        public const string SendOfflineChangedCustomer = nameof(SendOfflineChangedCustomer);

        public const string DeleteCustomer = nameof(DeleteCustomer);

        public const string OfflineCustomers = nameof(OfflineCustomers);

        public const string UnlockApp4Sales = nameof(UnlockApp4Sales);

        public const string LockApp4Sales = nameof(LockApp4Sales);

        public const string App4SalesIsLocked = nameof(App4SalesIsLocked);

        public const string Unlock = nameof(Unlock);

        public const string Lock = nameof(Lock);

        public const string Send = nameof(Send);

        public const string Search = nameof(Search);

        public const string Edit = nameof(Edit);

        public const string Dashboard = nameof(Dashboard);

        public const string UnlockPassword = nameof(UnlockPassword);

        public const string PasswordNotFilledIn = nameof(PasswordNotFilledIn);

        public const string InvoiceHistoryFor = nameof(InvoiceHistoryFor);

        public const string Choose = nameof(Choose);

        /// <summary>
        /// Male and Female match GenderType member names; GenderType.Unknown has no matching
        /// constant here.
        /// </summary>
        public const string Male = nameof(Male);

        public const string Female = nameof(Female);

        /// <summary>
        /// Same text as NewCustomerFieldType.VatLiable; NotVatLiable below is a separate key with
        /// no enum counterpart.
        /// </summary>
        public const string VatLiable = nameof(VatLiable);

        public const string NotVatLiable = nameof(NotVatLiable);

        public const string ContactPersonMandatory = nameof(ContactPersonMandatory);

        public const string Camera = nameof(Camera);

        public const string GettingAnalyzedOcr = nameof(GettingAnalyzedOcr);

        /// <summary>
        /// Literal "Erroranalyzer" with a lower-case a, so it differs in case from the identifier
        /// and is unaffected by a rename.
        /// </summary>
        public const string ErrorAnalyzer = "Erroranalyzer";

        public const string BusinessCard = nameof(BusinessCard);

        public const string PriceHasBeenChanged = nameof(PriceHasBeenChanged);

        public const string RemoveAttachmentMessage = nameof(RemoveAttachmentMessage);

        public const string AddAttachment = nameof(AddAttachment);

        /// <summary>
        /// The spaces inside nameof( ) do not affect the result; the value is still
        /// "CancelAttachments".
        /// </summary>
        public const string CancelAttachments = nameof( CancelAttachments );

        public const string ErrorNoAnalyzedResults = nameof(ErrorNoAnalyzedResults);

        public const string AddItemPerOrderType = nameof(AddItemPerOrderType);

        public const string GettingAnalyzedOcrCreditCard = nameof(GettingAnalyzedOcrCreditCard);

        public const string More = nameof(More);

        public const string CreditCardNumber = nameof(CreditCardNumber);

        public const string Month = nameof(Month);

        public const string Year = nameof(Year);

        public const string CvcCode = nameof(CvcCode);

        public const string PhotoWillNotBeSaved = nameof(PhotoWillNotBeSaved);

        public const string FillManual = nameof(FillManual);

        public const string ScanCreditCard = nameof(ScanCreditCard);

        public const string NoCreditCard = nameof(NoCreditCard);

        public const string NoDataCreditCard = nameof(NoDataCreditCard);

        public const string RemoveCreditCard = nameof(RemoveCreditCard);

        public const string RemoveCreditCardTitle = nameof(RemoveCreditCardTitle);

        public const string BackIcon = nameof(BackIcon);

        public const string CreditCardFormTitle = nameof(CreditCardFormTitle);

        public const string CreditCardTitle = nameof(CreditCardTitle);

        public const string CreditCardValidation = nameof(CreditCardValidation);

        public const string ToOrder = nameof(ToOrder);

        public const string SendOrderTypesSeparate = nameof(SendOrderTypesSeparate);

        public const string SendAllOrderTypes = nameof(SendAllOrderTypes);

        /// <summary>
        /// Equals nameof(IOrderLine.LineNumber), one of the two settable IOrderLine members.
        /// </summary>
        public const string LineNumber = nameof(LineNumber);

        public const string ItemDescription = nameof(ItemDescription);

        public const string SortOrderLinesOnItemCode = nameof(SortOrderLinesOnItemCode);

        public const string Filter = nameof(Filter);

        public const string SortItemCodeNumeric = nameof(SortItemCodeNumeric);

        public const string OnlyAllowedWithMultipleOrderTypes = nameof(OnlyAllowedWithMultipleOrderTypes);

        public const string LocationInformation = nameof(LocationInformation);

        public const string TotalExclVat = nameof(TotalExclVat);

        /// <summary>
        /// Total matches the name of IOrderLine.Total, while TotalExclVat above has no matching
        /// member.
        /// </summary>
        public const string Total = nameof(Total);

        public const string EmailAddressNotValid = nameof(EmailAddressNotValid);

        public const string MaxTiles = nameof(MaxTiles);

        public const string LastTimeSaved = nameof(LastTimeSaved);

        public const string ShowFreeFieldPopUpTitle = nameof(ShowFreeFieldPopUpTitle);

        public const string OrderAction = nameof(OrderAction);

        public const string PleaseWait = nameof(PleaseWait);

        public const string Results = nameof(Results);

        public const string SendCompletedOrders = nameof(SendCompletedOrders);

        public const string Canceling = nameof(Canceling);

        public const string CreditCardNumberMustBeFilledIn = nameof(CreditCardNumberMustBeFilledIn);

        public const string NameMustBeFilledIn = nameof(NameMustBeFilledIn);

        public const string NearbyCustomersLocation = nameof(NearbyCustomersLocation);

        public const string GotoCustomer = nameof(GotoCustomer);

        public const string NavigateToCustomer = nameof(NavigateToCustomer);

        public const string App4SalesTitle = nameof(App4SalesTitle);

        public const string App4SalesDescription = nameof(App4SalesDescription);

        public const string App4CustomersTitle = nameof(App4CustomersTitle);

        public const string App4CustomersDescription = nameof(App4CustomersDescription);

        public const string NearbyCustomersTitle = nameof(NearbyCustomersTitle);

        public const string DistanceForNearbyCustomers = nameof(DistanceForNearbyCustomers);

        public const string NoIntentLoaded = nameof(NoIntentLoaded);

        public const string LoadNearbyCustomer = nameof(LoadNearbyCustomer);

        public const string CustomerNoValidLocation = nameof(CustomerNoValidLocation);

        public const string NameResolutionFailure = nameof(NameResolutionFailure);

		public const string Selected = nameof(Selected);

		/// <summary>
		/// Distinct from RemoveOrderLineMessage above; the two values differ, so each is reached
		/// only through its own constant.
		/// </summary>
		public const string RemoveOrderLines = nameof(RemoveOrderLines);

		public const string YourReferenceMandatory = nameof(YourReferenceMandatory);

		public const string NotesMandatory = nameof(NotesMandatory);

        public const string ClearInstructions = nameof(ClearInstructions);

        public const string LocationPermissionDenied = nameof(LocationPermissionDenied);

        public const string YourLocation = nameof(YourLocation);

        public const string ChangeAdministration = nameof(ChangeAdministration);

        public const string AdminAlreadyExists = nameof(AdminAlreadyExists);

        public const string CouldNotDeleteCurrentAdministration = nameof(CouldNotDeleteCurrentAdministration);

        public const string NegativeOrderLinesNotAllowed = nameof(NegativeOrderLinesNotAllowed);

        /// <summary>
        /// Separate from DeleteOrderType and DeleteOrderTypeTitle; the three differ only by suffix,
        /// so each value stays unique.
        /// </summary>
        public const string DeleteOrderTypeA4C = nameof(DeleteOrderTypeA4C);

        /// <summary>
        /// Last key in the General region; constants added before #endregion stay within it.
        /// </summary>
        public const string HideFreeFieldsOnItemView = nameof(HideFreeFieldsOnItemView);
        #endregion

    }
}
