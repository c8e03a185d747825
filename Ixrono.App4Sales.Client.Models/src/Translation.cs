namespace Ixrono.App4Sales.Client.Models
{
    /// <summary>
    /// A text in one language, such as one of the descriptions of an item or a lookbook entry.
    /// </summary>
    public class Translation
    {
        public string LanguageCode { get; set; }
        public string Value { get; set; }
    }
}
