using System.Collections.Generic;

namespace Ixrono.MvvmcrossEx.Models
{
    /// <summary>
    /// A text of the app as the server translates it.
    /// </summary>
    public class AppTranslation
    {
        public string LanguageCode { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// The server's translations by upper-case language code.
    /// </summary>
    public class AppTranslations : Dictionary<string, List<AppTranslation>>
    {
    }
}
