using System.Collections.Generic;
using Ixrono.MvvmcrossEx.Models;

namespace Ixrono.App4Sales.Client.Models
{
    /// <summary>
    /// The languages the app has texts in (Assets/Text/{Id}/Text.json).
    /// </summary>
    public static class Languages
    {
        public static AppLanguage English { get; } = new AppLanguage { Id = "en", Code = "en-GB" };
        public static List<AppLanguage> SupportedLanguages { get; } = new List<AppLanguage> { English };
    }
}
