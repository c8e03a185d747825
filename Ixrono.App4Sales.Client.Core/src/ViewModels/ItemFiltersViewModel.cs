/*
 * Drives a two-level catalog filter panel. The first level lists the item classes found among the
 * currently filtered items; the second lists the values of one chosen class, which the user
 * toggles. InitFilters must be called before anything else, because it supplies the items and the
 * caller's filter list. That filter list is changed in place, and the update callback runs after
 * each change so the caller can refilter. _selectedItemClass records the level shown: null for
 * classes, set once a class is opened.
 */
using MvvmCross.Commands;

using System.Linq;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Core.ChildViewModels;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Interfaces;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Ixrono.MvvmcrossEx.Core.Services;
using System.Runtime.CompilerServices;
using Ixrono.MvvmcrossEx.Models;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class ItemFiltersViewModel : A4SViewModelBase
    {
        private IStorageService _storageService;
        private IItemService _itemService;

        private string _searchText;
        private List<ItemClassLite> _editionFilters;
        private List<ItemClassLite> _currentFilters;
        private ItemClass _selectedItemClass;
        private List<ItemClass> _itemClasses;
        private List<ItemViewModel> _items;
        private System.Action _onUpdateCallback;
        private string _language;
        private bool _backButtonVisible;
        private ObservableCollection<CatalogFilterElementViewModel> _elements;

        public ItemFiltersViewModel() 
        {
            _storageService = MvvmCross.Mvx.IoCProvider.Resolve<IStorageService>();
            _itemService = MvvmCross.Mvx.IoCProvider.Resolve<IItemService>();
            _itemClasses = _storageService.GetList<ItemClass>();
            // _language is null when the resolved builder is not a TextProviderBuilder.
            _language = (MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.Plugin.JsonLocalization.IMvxTextProviderBuilder>() as TextProviderBuilder)?.CurrentLanguage.Id;
           

            ElementClickedCommand = new MvxCommand<CatalogFilterElementViewModel>(ElementClicked);
        }

        public string ClearText { get => "Clear".Translate(); }
        public string NoFiltersFoundText { get => "NoFiltersFound".Translate(); }

        public bool HasFilters { get => Elements != null && Elements.Count > 0; }
        public bool BackButtonVisible { get => _backButtonVisible; set => SetProperty(() => BackButtonVisible, ref _backButtonVisible, value); }

        public ObservableCollection<CatalogFilterElementViewModel> Elements
        {
            get => _elements;
            set
            {
                SetProperty(() => Elements, ref _elements, value);
                // Both flags are derived from the collection or the filters, so they are raised
                // each time Elements is replaced.
                RaisePropertyChanged(() => HasFilters);
                RaisePropertyChanged(() => HasActiveFilters);
            }
        }

        public bool HasActiveFilters { get => _currentFilters != null && _currentFilters.Count > 0; }

        public IMvxCommand ElementClickedCommand { get; set; }

        public void InitFilters(List<ItemViewModel> items, List<ItemClassLite> filters, List<ItemClassLite> editionFilters, string searchText, System.Action onUpdateCallback)
        {
            _items = items;
            _currentFilters = filters;
            _editionFilters = editionFilters;
            _searchText = searchText;
            _onUpdateCallback = onUpdateCallback;

            // An empty collection keeps HasFilters false until ShowItemClasses fills it.
            Elements = new ObservableCollection<CatalogFilterElementViewModel>();
        }

        public void ShowItemClasses()
        {
            _selectedItemClass = null;
            var filteredItems = _items.FilterItems(_searchText, _currentFilters);
            BackButtonVisible = false;
            // Only classes that at least one filtered item has a value for are kept, sorted by
            // lower-cased description. SelectedValues joins that class's active values with
            // commas, for example "Red,Blue", and is empty when the class has no filter.
            var elements = _itemClasses.Where(x => filteredItems.Any(e => e.ItemClassValues.Any(f => f.ItemClass == x.Id))).OrderBy(e => e.Description.ToLower()).Select(e => new CatalogFilterElementViewModel
            {
                ItemClass = e,
                SelectedValues = string.Join(",", _currentFilters.FirstOrDefault(f => f.ItemClass == e.Id)?.Value ?? new List<string>()),
                Description = _itemService.GetItemClassDescription(e, _language)?.Trim()
            }).ToList();

            Elements = new ObservableCollection<CatalogFilterElementViewModel>(elements);
        }

        public void Clear()
        {
            // At class level Clear drops every filter; inside a class it removes only that class's
            // entry. Either way the callback runs and the class list is shown again.
            if (_selectedItemClass == null)
            {
                _currentFilters.Clear();
            }
            else
            {
                _currentFilters.RemoveAll(e => e.ItemClass == _selectedItemClass.Id);
            }

            _onUpdateCallback?.Invoke();

            ShowItemClasses();
        }

        public void ElementClicked(CatalogFilterElementViewModel selected)
        {
            // Value rows have no ItemClass, so clicking one toggles a value instead of opening a
            // class.
            if (selected.ItemClass == null)
            {
                SubFilterSelected(selected);
                return;
            }

            FilterSelected(selected);
        }

        public void FilterSelected(CatalogFilterElementViewModel selected)
        {
            BackButtonVisible = true;
            // The existing collection is cleared in place and refilled below rather than replaced.
            Elements.Clear();
            _selectedItemClass = selected.ItemClass;

            // The class's own filter is taken out while the items are filtered, so the candidates
            // come from items that match all other filters. Otherwise only values already chosen
            // would appear. The filter is then re-added at the end of the list.
            var currentFilter = _currentFilters.FirstOrDefault(e => e.ItemClass == _selectedItemClass.Id);
            _currentFilters.Remove(currentFilter);

            var result = _items.FilterItems(_searchText, _currentFilters);

            if(currentFilter != null)
            {
                _currentFilters.Add(currentFilter);
            }

            var validfilters = result.SelectMany(e => e.ItemClassValues.Where(f => f.ItemClass == _selectedItemClass.Id).SelectMany(f => f.Value)).Distinct().ToList();

            // Chosen values that no remaining item has are still listed, so the user can clear
            // them.
            if (currentFilter != null)
            {
                foreach (var item in currentFilter.Value)
                {
                    if (!validfilters.Contains(item))
                    {
                        validfilters.Add(item);
                    }
                }
            }

            // Values are sorted by their lower-cased text. Each description comes from the class's
            // ItemClassValues entry with the same value, and that entry may be missing.
            foreach (var item in validfilters.OrderBy(e => e.ToLower()).Select(e => new CatalogFilterElementViewModel
            {
                ItemClassValue = e,
                Selected = currentFilter != null && currentFilter.Value.Contains(e),
                Description = _itemService.GetItemClassValueDescription(_selectedItemClass.ItemClassValues.FirstOrDefault(f => f.Value == e), _language)
            }))
            {
                Elements.Add(item);
            }
        }

        public void SubFilterSelected(CatalogFilterElementViewModel subFilter)
        {
            // The row is toggled first, so the branch below follows the new state.
            subFilter.Selected = !subFilter.Selected;

            var selectedClass = _currentFilters.FirstOrDefault(e => e.ItemClass == _selectedItemClass.Id);

            if (subFilter.Selected)
            {
                // A filter entry for the class is created only when its first value is selected.
                if (selectedClass == null)
                {
                    selectedClass = new ItemClassLite
                    {
                        ItemClass = _selectedItemClass.Id
                    };

                    _currentFilters.Add(selectedClass);
                }

                selectedClass.Value.Add(subFilter.ItemClassValue);
            }
            else
            {
                selectedClass.Value.Remove(subFilter.ItemClassValue);

                // An entry whose last value was removed is dropped, so the filter list never holds
                // a class with no values and HasActiveFilters stays correct.
                if (selectedClass.Value.Count == 0)
                {
                    _currentFilters.Remove(selectedClass);
                }
            }

            RaisePropertyChanged(() => HasActiveFilters);

            _onUpdateCallback?.Invoke();
        }

        /// <summary>
        /// One row model serves both levels: class rows set ItemClass and SelectedValues, value
        /// rows set ItemClassValue.
        /// </summary>
        public class CatalogFilterElementViewModel : NotifyPropertyChanged
        {
            public ItemClass ItemClass { get; set; }
            public string ItemClassValue { get; set; }
            public string Description { get; set; }
            public string SelectedValues { get; set; }
            private bool _selected;
            public bool Selected { 
                // For class rows Selected is read from SelectedValues being non-empty and ignores
                // the stored flag. Only value rows use _selected.
                get => ItemClass == null ? _selected : !string.IsNullOrEmpty(SelectedValues); 
                set => SetProperty(() => Selected, ref _selected, value); 
            }
        }
    }
}
