using System.Collections.Generic;
using Ixrono.MvvmcrossEx.Models;

namespace Ixrono.MvvmcrossEx.Core
{
    /// <summary>
    /// What the platform project tells the library about the device and the app.
    /// </summary>
    public interface IClientService
    {
        bool IsTablet { get; }

        /// <summary>
        /// The namespace key under which the app's own texts are loaded.
        /// </summary>
        string GeneralNamespace { get; }

        void StoreLanguage(AppLanguage language);
        AppLanguage GetLanguage();

        /// <summary>
        /// The server's translations for a language, or null when it has none.
        /// </summary>
        List<AppTranslation> GetAppTranslations(string languageCode);
    }
}
