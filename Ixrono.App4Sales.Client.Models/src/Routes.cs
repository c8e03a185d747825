/*
 * Route names the client sends requests to, kept as string constants so every caller uses one
 * spelling. Each value is a bare segment equal to its constant's name; Count is the only
 * exception. Because these are const, their values are copied into other assemblies when those are
 * compiled, so a changed value reaches another project only after that project is rebuilt.
 */
namespace Ixrono.App4Sales.Client.Models
{
    public static class Routes
    {
        public const string Authenticate = "Authenticate";
        public const string Command = "Command";
        /// <summary>
        /// Unlike the others, this value starts with a slash, so appending it to another route
        /// forms a sub-path: Customers + Count gives "Customers/Count".
        /// </summary>
        public const string Count = "/Count";
        public const string CustomerNote = "CustomerNote";
        public const string CustomerNoteTypes = "CustomerNoteTypes";
        public const string Customers = "Customers";
        public const string Dashboards = "Dashboards";
        public const string DownloadEditionPicture = "DownloadEditionPicture";
        public const string DownloadItemPicture = "DownloadItemPicture";
        public const string DownloadMoodPicture = "DownloadMoodPicture";
        public const string Editions = "Editions";
        /// <summary>
        /// FreeFields and FreeFieldsForCustomer, like ItemAttachment and ItemAttachments further
        /// down, differ only by a suffix, so picking the wrong one still compiles and quietly
        /// targets the other route.
        /// </summary>
        public const string FreeFields = "FreeFields";
        public const string FreeFieldsForCustomer = "FreeFieldsForCustomer";
        public const string GetAddressLocation = "GetAddressLocation";
        public const string GetDeliveryDates = "GetDeliveryDates";
        public const string GetPriceForItems = "GetPriceForItems";
        public const string GetStockForItems = "GetStockForItems";
        public const string GetTop100 = "GetTop100";
        public const string ItemAttachment = "ItemAttachment";
        public const string ItemAttachments = "ItemAttachments";
        public const string ItemClasses = "ItemClasses";
        public const string ItemPictures = "ItemPictures";
        public const string Items = "Items";
        public const string ItemsActive = "ItemsActive";
        public const string ItemsBasic = "ItemsBasic";
        public const string LicenseCheck = "LicenseCheck";
        public const string LogFiles = "LogFiles";
        public const string Matrix = "Matrix";
        public const string MoodPictures = "MoodPictures";
        public const string NewCustomer = "NewCustomer";
        public const string NewCustomerDefinition = "NewCustomerDefinition";
        public const string OcrAnalyze = "OcrAnalyze";
        public const string OrderTypes = "OrderTypes";
        public const string PaymentConditions = "PaymentConditions";
        public const string PriceLists = "PriceLists";
        public const string Register = "Register";
        public const string SendCreditCard = "SendCreditCard";
        public const string SendOrder = "SendOrder";
        public const string ShippingCosts = "ShippingCosts";
        public const string Translations = "Translations";
        public const string UploadFiles = "UploadFiles";
        public const string UserProfile = "UserProfile";
    }
}
