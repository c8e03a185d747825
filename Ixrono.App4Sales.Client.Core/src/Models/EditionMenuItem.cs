/*
 * Menu entry that opens LookBookViewModel for one edition. Its title comes from the edition's text
 * in the current language rather than from a stored title.
 */
namespace Ixrono.App4Sales.Client.Core.Models
{
    using Ixrono.App4Sales.Client.Core.Extensions;
    using Ixrono.App4Sales.Client.Core.ViewModels;
    using Ixrono.App4Sales.Client.Models;
    using Ixrono.App4Sales.Client.Models.Enums;
    using Ixrono.MvvmcrossEx.Core.Extensions;
    using Ixrono.MvvmcrossEx.Core.Services;

    public class EditionMenuItem : MenuItem
    {
        private readonly TextProviderBuilder _languageService;

        /// <summary>
        /// An empty base title is passed because the Title override never reads the stored value.
        /// </summary>
        public EditionMenuItem(Edition edition, TextProviderBuilder languageService, int sequence, A4SIcon icon = A4SIcon.Item)
            : base(typeof(LookBookViewModel), string.Empty, icon, sequence)
        {
            Edition = edition;
            _languageService = languageService;
        }

        public Edition Edition { get; set; }

        public override string Title
        {
            get
            {
                // Home should not have the default title from edition
                if (Edition.IsHomeEdition && Icon == A4SIcon.Home)
                {
                    return "Home".Translate();
                }

                // With no language service or no current language, a null language id is passed to
                // GetText.
                return Edition.GetText(_languageService?.CurrentLanguage?.Id);
            }

            // The setter discards the value and only raises change notification, so bindings
            // re-read the computed text.
            set => RaisePropertyChanged(() => Title);
        }
    }
}
