/*
 * Builds a tiled lookbook screen for one edition, whose tiles link to its sub-editions and mood
 * pictures. The edition to show comes from the navigation request, a cached request or a saved
 * bundle; Initialize then loads the item list that Refresh needs to validate mood pictures.
 * Refresh fetches editions and mood pictures off the UI thread, builds one tile per sub-edition
 * and per mood picture, and PrepareList splits them into rows of NumberOfTiles. Clicking a
 * sub-edition drills down and pushes the current edition onto a stack, so the back button can walk
 * back up before leaving the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.ViewModels.Requests;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Ixrono.MvvmcrossEx.Core.Utils;
using Ixrono.App4Sales.Client.Core.Extensions;
using MvvmCross;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class LookBookViewModel : A4SViewModelBase<LookBookViewModelRequest>
    {
        /// <summary>
        /// History of editions the user drilled down from; OnEditionClicked pushes to it and
        /// OnBackPressed pops from it.
        /// </summary>
        private Stack<int> _previousEditions = new Stack<int>();

        private bool _shouldRefresh;

        private int _selectedEdition;

        private List<MoodPicture> _moodPictures;

        private List<Edition> _editions;

        /// <summary>
        /// Catalog items loaded in Initialize and passed to the mood picture validation in Refresh.
        /// </summary>
        private List<Item> _itemSource;

        private ILookbookService _lookbookService;

        private ISettingsService _settings;

        public LookBookViewModel(ILookbookService lookbookService, ISettingsService settings)
        {
            _lookbookService = lookbookService;
            _settings = settings;
        }

        /// <summary>
        /// Edition shown when the screen was initialized, captured before any drill-down.
        /// </summary>
        public int ParentEdition { get; private set; }

        /// <summary>
        /// Set by the view and executed by PrepareList just before the new rows are published.
        /// </summary>
        public IMvxCommand RefreshFinishedCommand { get; set; }

        private List<List<LookbookItem>> _lookbookItems;

        /// <summary>
        /// Rows of tiles for the view; every row holds exactly NumberOfTiles entries, with
        /// placeholders padding the last row.
        /// </summary>
        public List<List<LookbookItem>> LookbookItems
        {
            get => _lookbookItems;
            set => SetProperty(ref _lookbookItems, value);
        }

        private int _numberOfTiles;

        public int NumberOfTiles
        {
            get => _numberOfTiles;
            set => SetProperty(ref _numberOfTiles, value);
        }

        private int _sizeOfTiles;

        public int SizeOfTiles
        {
            get => _sizeOfTiles;
            set => SetProperty(ref _sizeOfTiles, value);
        }

        /// <summary>
        /// Takes the edition and refresh flag from the navigation request.
        /// </summary>
        public override async void Prepare(LookBookViewModelRequest parameter)
        {
            _selectedEdition = parameter.EditionId;
            _shouldRefresh = parameter.ShouldRefresh;
        }

        /// <summary>
        /// The parameterless overload reads a request cached under "LookBookViewModel" and
        /// overrides the fields only when one exists.
        /// </summary>
        public override void Prepare()
        {
            base.Prepare();

            var nav = MemoryCache.Retrieve<LookBookViewModelRequest>("LookBookViewModel");

            if (nav != null)
            {
                _selectedEdition = nav.EditionId;
                _shouldRefresh = nav.ShouldRefresh;
            }
        }

        public override async Task Initialize()
        {
            // Any drill-down history from an earlier visit is dropped, so back starts again from
            // the entry edition.
            _previousEditions?.Clear();

            ParentEdition = _selectedEdition;

            // Items must be loaded before Refresh, because its mood picture validation uses them.
            _itemSource = await Mvx.IoCProvider.Resolve<IItemService>().LoadItems();

            if (_shouldRefresh)
            {
                Refresh();
            }
        }

        /// <summary>
        /// After a restore the edition saved by SaveStateToBundle is shown again, whatever the
        /// request said.
        /// </summary>
        protected override void ReloadFromBundle(IMvxBundle bundle)
        {
            base.ReloadFromBundle(bundle);

            _selectedEdition = bundle.ReloadState<LookBookViewModel, int>();

            Refresh();
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            base.SaveStateToBundle(bundle);

            bundle.SaveState<LookBookViewModel>(_selectedEdition);
        }

        /// <summary>
        /// The current edition is pushed before switching, so a later back press returns to it.
        /// </summary>
        public void OnEditionClicked(int editionId)
        {
            _previousEditions.Push(_selectedEdition);

            _selectedEdition = editionId;
            Refresh();
        }

        public override async Task<bool> OnBackPressed()
        {
            // With an empty history the user is on the entry edition of this screen.
            if (_previousEditions.Count == 0)
            {
                var currentEdition = _editions?.FirstOrDefault(x => x.EditionId == _selectedEdition);

                if (currentEdition?.IsHomeEdition == true)
                {
                    // do not propagate this to the navigation service
                    // if it does, the back button will not only go back
                    // in this viewmodel but also on a higher level
                    // it will close to many viewmodels
                    return true;
                }

                // normal back button behaviour if we are not on the homeedition
                return await base.OnBackPressed();
            }

            // Drilled down: go up one level and keep the event here.
            _selectedEdition = _previousEditions.Pop();
            Refresh();
            return true;
        }

        public async Task OnMoodPictureClicked(MoodPicture moodPicture)
        {
            if (moodPicture == null)
            {
                ShowError("CouldNotLoadMoodPicture".Translate());
                return;
            }

            await OnShowMoodPicture(moodPicture);
        }

        public async Task OnShowMoodPicture(MoodPicture moodPicture)
        {
            if (!string.IsNullOrWhiteSpace(moodPicture.Url))
            {
                ClientService.ShowWebPage(moodPicture.Url);
                return;
            }

            await NavigationService.Navigate<CatalogViewModel, MoodPicture>(moodPicture);
        }

        /// <summary>
        /// Results go to LookbookItems only through PrepareList; if the selected edition is not
        /// among the loaded editions, nothing changes and RefreshFinishedCommand is not executed.
        /// </summary>
        public async Task Refresh()
        {
            using (ShowLoadingDialog())
            {
                await Task.Run(async () =>
                {
                    _moodPictures = await _lookbookService.GetMoodPictures();
                    _editions = await _lookbookService.GetEditions();

                    // Width of one tile from integer division, e.g. SizeOfTiles 1000 and
                    // NumberOfTiles 3 give 333.
                    var tileSize = this.SizeOfTiles / this.NumberOfTiles;

                    var currentEdition = _editions.FirstOrDefault(x => x.EditionId == _selectedEdition);

                    if (currentEdition == null)
                    {
                        return;
                    }

                    var workingCopy = new List<LookbookItem>();

                    // The order matters: sub-editions are validated against the ids of these mood
                    // pictures, and tiles inside each group follow Sequence.
                    var validatedMoodPictures = _moodPictures.Validate(_itemSource, OrderService.Order, OrderService.Customer).OrderBy(x => x.Sequence);

                    // Only mood pictures that the current edition lists become tiles.
                    var uniqueMoodPictures = validatedMoodPictures
                        .Where(x => currentEdition.MoodPictures.Contains(x.Id)).ToList();

                    // Sub-edition tiles come before mood picture tiles, each group sorted by
                    // Sequence.
                    foreach (var subEdition in _editions.Where(x => currentEdition.SubEditions.Contains(x.EditionId))
                        .Validate(validatedMoodPictures.Select(x => x.Id), _editions).OrderBy(x => x.Sequence))
                    {
                        workingCopy.Add(new LookbookItem
                        {
                            EditionId = subEdition.EditionId,

                            DisplayName = _settings.GeneralSettings.ShowMoodPictureName ? subEdition.GetText(LanguageService.CurrentLanguage?.Id) : "",
                            Size = tileSize,
                            Sequence = subEdition.Sequence,
                            OnClick = () => OnEditionClicked(subEdition.EditionId),
                            OnLongClick = () => OnEditionClicked(subEdition.EditionId)
                        });
                    }

                    foreach (var moodPicture in uniqueMoodPictures)
                    {
                        workingCopy.Add(new LookbookItem
                        {
                            MoodPictureId = moodPicture.Id,

                            DisplayName = _settings.GeneralSettings.ShowMoodPictureName ? moodPicture.GetText(LanguageService.CurrentLanguage?.Id) : "",
                            Size = tileSize,
                            Sequence = moodPicture.Sequence,
                            OnClick = async () => await OnMoodPictureClicked(moodPicture),
                            OnLongClick = async () => await OnShowMoodPicture(moodPicture),
                        });
                    }

                    PrepareList(workingCopy, tileSize);
                });
            }
        }

        /// <summary>
        /// Packs the tiles row by row, e.g. 7 tiles with NumberOfTiles 3 give rows of 3, 3 and 1
        /// plus 2 empty placeholders of the same size; no tiles give no rows.
        /// </summary>
        private void PrepareList(List<LookbookItem> workingCopy, int size)
        {
            var lookbookItemsList = new List<List<LookbookItem>>();

            int idx = 0;
            while (idx < workingCopy.Count)
            {
                var itemList = new List<LookbookItem>(NumberOfTiles);

                for(int j = 0; j < NumberOfTiles; j++)
                {
                    if (idx >= workingCopy.Count)
                    {
                        itemList.Add(new LookbookItem() { Size = size });
                        continue;
                    }

                    itemList.Add(workingCopy[idx]);
                    idx++;
                }

                lookbookItemsList.Add(itemList);
            }

            // tell the view that everything is done
            RefreshFinishedCommand?.Execute();

            // set the property
            this.LookbookItems = lookbookItemsList;
        }
    }
}
