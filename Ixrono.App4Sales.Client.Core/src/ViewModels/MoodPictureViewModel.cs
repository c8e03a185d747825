/*
 * Shows one mood picture. Prepare takes the picture passed in navigation, takes its image address
 * and screen share from it, and enables the catalog button only when the picture has linked items
 * or item filters. OpenCatalog then opens the catalog with that same picture.
 */
using System.Threading.Tasks;
using Ixrono.App4Sales.Client.Models;
using MvvmCross.ViewModels;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Extensions;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class MoodPictureViewModel : CatalogViewModelBase
    {
        #region Variables

        string _url;
        int _screenPercentage;

        #endregion Variables

        #region Constructor

        public MoodPictureViewModel(ILookbookService lookbookService) : base(lookbookService)
        {
        }

        #endregion Constructor

        #region Properties

        public string Url
        {
            get => _url;
            set => SetProperty(() => Url, ref _url, value);
        }

        public int ScreenPercentage
        {
            get => _screenPercentage;
            set => SetProperty(() => ScreenPercentage, ref _screenPercentage, value);
        }

        public override string Title
        {
            get
            {
                // The text follows the current language; when no language is current, a null id is
                // passed to GetText.
                return MoodPicture.GetText(LanguageService.CurrentLanguage?.Id);
            }
        }

        #endregion Properties

        #region Methods

        public override void Prepare(MoodPicture parameter)
        {
            MoodPicture = parameter;
            // A null parameter shows an error and leaves Url, ScreenPercentage and the button
            // state untouched.
            if (MoodPicture == null)
            {
                ShowError("CouldNotLoadMoodPicture");
                return;
            }
            Url = LookbookService.GetImageUrl(MoodPicture.Id.ToString(), false);
            ScreenPercentage = MoodPicture.ScreenPercentage;
            // With ?. a missing list compares as false, so a picture with neither list keeps the
            // catalog button off.
            CatalogButtonEnabled = MoodPicture.LinkedItems?.Count > 0 || MoodPicture.ItemFilters?.Count > 0;
        }

        public void Refresh()
        {
            Refresh(false);
        }

        public override async Task OpenCatalog()
        {
            // The guard makes a call while the button is disabled do nothing.
            if (CatalogButtonEnabled)
                await NavigationService.Navigate<CatalogViewModel, MoodPicture>(MoodPicture);
        }

        #endregion Methods
    }
}
