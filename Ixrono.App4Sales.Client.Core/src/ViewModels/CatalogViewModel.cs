namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    using System;
    using System.Threading.Tasks;
    using Extensions;
    using Interfaces;
    using Models;
    using Ixrono.App4Sales.Client.Models;
    using Models.Enums;
    using MvvmCross;
    using MvvmCross.Commands;
    using Ixrono.MvvmcrossEx.Core;
    using Ixrono.MvvmcrossEx.Core.Extensions;

    /// <summary>
	/// Viewmodel for the catalog.
	/// </summary>
	public class CatalogViewModel : CatalogViewModelBase
    {
        /// <summary>
        /// Static, so the chosen grid or list mode is shared by every catalog instance and kept
        /// when the screen is created again.
        /// </summary>
        private static ViewMode _catalogViewMode;
        
        private DateTime _lastViewModeSwitch;

        /// <summary>
        /// Initializes a new instance of the <see cref="CatalogViewModel" /> class.
        /// </summary>
        public CatalogViewModel(ILookbookService lookbookService) : base(lookbookService)
        {
            SearchButtonEnabled = true;
        }

        /// <summary>
        /// Gets or sets the open order dialog.
        /// </summary>
        /// <value>The open order dialog.</value>
        public IMvxCommand OpenOrderDialog { get; set; }

        /// <summary>
        /// Gets the title of this view.
        /// </summary>
        /// <value>The title.</value>
        public override string Title
        {
            get
            {
                if (MoodPicture != null)
                {
                    // The item count is shown in the title on every device, and the word "Items"
                    // only on a tablet.
                    return MoodPicture.GetText(LanguageService.CurrentLanguage?.Id) + " - " + Count + (Mvx.IoCProvider.Resolve<IClientService>().IsTablet ? " " + "Items".Translate() : "");
                }
                else
                {
                    return "Catalog".Translate() + " - " + Count + (Mvx.IoCProvider.Resolve<IClientService>().IsTablet ? " " + "Items".Translate() : "");
                }
            }
        }

		/// <summary>
		/// Gets or sets the current view mode of this catalog (List/Grid)
		/// </summary>
		/// <value>The state of the catalog view.</value>
		public ViewMode CatalogViewMode 
		{ 
			get => _catalogViewMode; 
			set
			{
				SetProperty(() => CatalogViewMode, ref _catalogViewMode, value);
			}
		}
        
        /// <summary>
        /// Prepare the catalog
        /// </summary>
        /// <param name="parameter">The Mood Picture</param>
        public override void Prepare(MoodPicture parameter)
        {
            MoodPicture = parameter;
        }

		/// <summary>
		/// Switches the current catalog mode.
		/// </summary>
		public void SwitchCatalogViewMode()
		{
            // Taps within 700 ms of the last switch are ignored, so a quick double tap cannot flip
            // the mode twice.
            if (DateTime.Now.Subtract(_lastViewModeSwitch).TotalMilliseconds < 700)
            {
                return;
            }

			_lastViewModeSwitch = DateTime.Now;
            // Only Grid and List toggle; any other mode is left unchanged.
            switch (CatalogViewMode)
			{
				case ViewMode.Grid:
					CatalogViewMode = ViewMode.List;
					break;
				case ViewMode.List:
					CatalogViewMode = ViewMode.Grid;
					break;
			}
		}

        /// <summary>
        /// Gets the top 100
        /// </summary>
        public async Task GetTop100()
        {
            // The toggle is flipped first and undone below, so a refused request leaves the filter
            // off rather than on.
            FilterTopEnabled = !FilterTopEnabled;

            // The top 100 is fetched per customer code, so it cannot be turned on without a
            // customer.
            if(FilterTopEnabled && OrderService.Customer == null)
            {
                FilterTopEnabled = false;
                ShowError("NoCustomerSelected".Translate());
                return;
            }
            
            // Refresh keeps the loaded source, and the cached top codes are reused until the
            // customer or settings change.
            Refresh();
        }
        
        /// <summary>
        /// Action method for when the sorting changes
        /// </summary>
        /// <param name="sortField">Is the field to sort on</param>
        /// <param name="shouldRefresh">If the view items need to be refreshed</param>
        public async Task SortChanged(SortOption sortField, bool shouldRefresh = true)
        {
            // Every option is cleared here; the sorting service is then trusted to mark the new
            // choice.
            foreach (var sortOption in SortFields)
            {
                sortOption.Selected = false;
            }
            // The save and the refresh run off the calling thread, so the awaited task ends only
            // after the refresh has been started.
            await Task.Run(() =>
            {
                SortingService.SaveAndSetSortOption(sortField, GetType());

                if (shouldRefresh)
                {
                    this.Refresh();
                }
            });
        }
        /// <summary>
        /// Need this for filter seperation
        /// </summary>
        public void RefreshFiltersPopup()
        {
            // Filters is passed in and filled by the popup, and Refresh is the callback that
            // applies the result.
            ItemFiltersViewModel.InitFilters(Source, Filters, null, SearchText, Refresh);
        }
    
        /// <summary>
        /// When It is necessary to Search
        /// </summary>
        public override void OnSearch()
        {
            Refresh();
        }

        /// <summary>
        /// Refresh this instance.
        /// </summary>
        public void Refresh()
        {
            Refresh(false);
        }

	}
}
