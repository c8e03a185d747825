using System.Collections.Generic;
using Ixrono.MvvmcrossEx.Models;

namespace Ixrono.App4Sales.Client.Models
{
    public static class Languages
    {
        public static AppLanguage English { get; } = new AppLanguage { Id = "en", Code = "en-GB" };
        public static AppLanguage Dutch { get; } = new AppLanguage { Id = "nl", Code = "nl-NL" };
        public static List<AppLanguage> SupportedLanguages { get; } = new List<AppLanguage> { English, Dutch };
    }
}
