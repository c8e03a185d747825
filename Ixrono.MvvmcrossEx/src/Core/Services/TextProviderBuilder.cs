using System.Collections.Generic;
using System.Linq;
using Ixrono.MvvmcrossEx.Models;
using MvvmCross;
using MvvmCross.Plugin.JsonLocalization;

namespace Ixrono.MvvmcrossEx.Core.Services
{
    /// <summary>
    /// Texts in the current language: the server's translations first, then the app's own text
    /// resource Text/{language id}/Text.json.
    /// </summary>
    public class TextProviderBuilder : MvxTextProviderBuilder
    {
        private const string TextType = "Text";
        private readonly List<AppLanguage> _supportedLanguages;
        private readonly AppLanguage _defaultLanguage;
        private AppLanguage _currentLanguage;

        public TextProviderBuilder(List<AppLanguage> supportedLanguages, AppLanguage defaultLanguage)
            : base(ClientService.GeneralNamespace, TextType)
        {
            _supportedLanguages = supportedLanguages;
            _defaultLanguage = defaultLanguage;
        }

        private static IClientService ClientService => Mvx.IoCProvider.Resolve<IClientService>();

        protected override IDictionary<string, string> ResourceFiles => new Dictionary<string, string> { { TextType, TextType } };

        /// <summary>
        /// The stored language while it is supported, else the default; setting it stores it and
        /// loads its texts.
        /// </summary>
        public AppLanguage CurrentLanguage
        {
            get
            {
                if (_currentLanguage == null)
                {
                    var stored = ClientService.GetLanguage();
                    _currentLanguage = _supportedLanguages.FirstOrDefault(x => x.Id == stored?.Id) ?? _defaultLanguage;
                    LoadResources(_currentLanguage.Id);
                }

                return _currentLanguage;
            }
            set
            {
                _currentLanguage = value;
                ClientService.StoreLanguage(value);
                LoadResources(value.Id);
            }
        }

        /// <summary>
        /// The text of a key, or null when neither the server nor the app has it.
        /// </summary>
        public string GetText(string key)
        {
            var language = CurrentLanguage;
            var translation = ClientService.GetAppTranslations(language.Id)?.FirstOrDefault(x => string.Equals(x.Key, key, System.StringComparison.OrdinalIgnoreCase));
            if (translation != null)
            {
                return translation.Value;
            }

            return TextProvider.TryGetText(out var text, ClientService.GeneralNamespace, TextType, key) ? text : null;
        }
    }
}
