/*
 * Exposes catalog display and order-entry settings for two-way binding. Every property reads and
 * writes one CatalogSettings object taken from ISettingsService. Each setter raises the change and
 * passes the whole object to SaveChanges, so each toggle is persisted as soon as it changes. Two
 * settings are kept mutually exclusive, and one is refused when multiple order types are off. The
 * portrait and landscape tile-count choices are built lazily from device limits reported by
 * IA4SClientService.
 */
using MvvmCross;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Settings;
using Ixrono.App4Sales.Client.Models;
using static Ixrono.MvvmcrossEx.Core.Extensions.StringExtensions;
using System.Collections.Generic;
using System.Linq;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class CatalogSettingsViewModel : ViewModelSettingsBase
    {
        /// <summary>
        /// This shared settings object holds the actual state, because every property below reads
        /// and writes it directly.
        /// </summary>
        private CatalogSettings _settings;
        private List<NumberOfCatalogTileValue> _numberOfTilesInCatalogPortraitValues;
        private List<NumberOfCatalogTileValue> _numberOfTilesInCatalogLandscapeValues;

        public CatalogSettingsViewModel()
        {
            _settings = Mvx.IoCProvider.Resolve<ISettingsService>().CatalogSettings;
            
            // Replaces the stored choice with the list instance that has the same Value, so a
            // picker can match it by reference; with nothing stored it picks the last entry, which
            // is the maximum. If the stored Value is not in the list, for example 6 when the
            // device maximum is 4, the result is null. The setter saves the result in either case,
            // so the constructor itself persists the settings.
            SelectedTilesForCatalogPortrait = SelectedTilesForCatalogPortrait == null
                ? NumberOfTilesForCatalogPortraitValues.LastOrDefault()
                : NumberOfTilesForCatalogPortraitValues.FirstOrDefault(x => x.Value == SelectedTilesForCatalogPortrait.Value);

            // Same normalisation as above, applied to the landscape choice.
            SelectedTilesForCatalogLandscape = SelectedTilesForCatalogLandscape == null
                ? NumberOfTilesForCatalogLandscapeValues.LastOrDefault()
                : NumberOfTilesForCatalogLandscapeValues.FirstOrDefault(x => x.Value == SelectedTilesForCatalogLandscape.Value);
        }

        /// <summary>
        /// Resolved from the container on every read, not cached.
        /// </summary>
        public bool IsTablet => Mvx.IoCProvider.Resolve<IA4SClientService>().IsTablet;

        /// <summary>
        /// Works like every plain toggle below: write to the settings object, notify the binding,
        /// then save the whole object.
        /// </summary>
        public bool UsePurchasePackageSize
        {
            get => _settings.UsePurchasePackageSize;
            set
            {
                _settings.UsePurchasePackageSize = value;
                RaisePropertyChanged(() => UsePurchasePackageSize);
                SaveChanges(_settings);
            }
        }

        public bool DontDeviateFromPackageSize
        {
            get => _settings.DontDeviateFromPackageSize;
            set
            {
                _settings.DontDeviateFromPackageSize = value;
                RaisePropertyChanged(() => DontDeviateFromPackageSize);
                SaveChanges(_settings);
            }
        }

        public bool HideMatrixDescription
        { 
            get => _settings.HideMatrixDescription;
            set
            {
                _settings.HideMatrixDescription = value;
                RaisePropertyChanged(() => HideMatrixDescription);
                SaveChanges(_settings);
            }
        }
        
        public bool ShowStock
        {
            get => _settings.ShowStock;
            set
            {
                _settings.ShowStock = value;
                RaisePropertyChanged(() => ShowStock);
                SaveChanges(_settings);
            }
        }

        public bool ShowStockAmount
        {
            get => _settings.ShowStockAmount;
            set
            {
                _settings.ShowStockAmount = value;
                RaisePropertyChanged(() => ShowStockAmount);
                SaveChanges(_settings);
            }
        }

        public bool ShowNextDeliveryDates
        {
            get => _settings.ShowNextDeliveryDates;
            set
            {
                _settings.ShowNextDeliveryDates = value;
                RaisePropertyChanged(() => ShowNextDeliveryDates);
                SaveChanges(_settings);
            }
        }

        public bool StockIndicatorVisibleInCatalog
        {
            get => _settings.StockIndicatorVisibleInCatalog;
            set
            {
                _settings.StockIndicatorVisibleInCatalog = value;
                RaisePropertyChanged(() => StockIndicatorVisibleInCatalog);
                SaveChanges(_settings);
            }
        }
        
        public bool ShowPricesIncludingVat
        {
            get => _settings.ShowPricesIncludingVat;
            set
            {
                _settings.ShowPricesIncludingVat = value;
                RaisePropertyChanged(() => ShowPricesIncludingVat);
                SaveChanges(_settings);
            }
        }

        public bool HidePricesInCatalog
        {
            get => _settings.HidePricesInCatalog;
            set
            {
                _settings.HidePricesInCatalog = value;
                RaisePropertyChanged(() => HidePricesInCatalog);
                SaveChanges(_settings);
            }
        }

        public bool AddItemPerOrderType
        {
            get => _settings.AddItemPerOrderType;
            set
            {
                // The change is refused only when the value changes to true while multiple order
                // types are off; turning it off, or setting the current value again, always
                // passes. The extra notification makes a bound toggle read back the unchanged
                // value and flip back.
                if (_settings.AddItemPerOrderType != value && value && !MultipleOrderTypesEnabled)
                {
                    ShowError("OnlyAllowedWithMultipleOrderTypes".Translate());
                    RaisePropertyChanged(() => AddItemPerOrderType);
                    return;
                }

                // Turning this on turns the popup off, since the two are exclusive. Both
                // properties are notified because either one may have changed.
                if (value)
                {
                    _settings.ShowPopupWhenAddingItemToOrder = false;
                }

                _settings.AddItemPerOrderType = value;
                RaisePropertyChanged(() => AddItemPerOrderType);
                RaisePropertyChanged(() => ShowPopupWhenAddingItemToOrder);
                SaveChanges(_settings);
            }
        }

        /// <summary>
        /// Read from the order settings on every access, so a change there applies to the next
        /// attempt to turn on AddItemPerOrderType.
        /// </summary>
        public bool MultipleOrderTypesEnabled => Mvx.IoCProvider.Resolve<ISettingsService>().OrderSettings.AllowMultipleOrderTypes;
        
        public bool ShowPopupWhenAddingItemToOrder
        {
            get => _settings.ShowPopupWhenAddingItemToOrder;
            set
            {
                // Mirrors the rule in AddItemPerOrderType: turning the popup on clears adding per
                // order type. No order-type check is needed here, because this path can only turn
                // that setting off.
                if (value)
                {
                    _settings.AddItemPerOrderType = false;
                }

                _settings.ShowPopupWhenAddingItemToOrder = value;
                RaisePropertyChanged(() => AddItemPerOrderType);
                RaisePropertyChanged(() => ShowPopupWhenAddingItemToOrder);
                SaveChanges(_settings);
            }
        }

        public List<NumberOfCatalogTileValue> NumberOfTilesForCatalogPortraitValues
        {
            get
            {
                // Built once per view model. For a maximum of 4 the list holds 1, 2 and 3, then 4
                // with the translated MaxTiles label; a maximum of 1 or less gives only that
                // labelled entry.
                if (_numberOfTilesInCatalogPortraitValues == null)
                {
                    _numberOfTilesInCatalogPortraitValues = new List<NumberOfCatalogTileValue>();
                    var maxTiles = Mvx.IoCProvider.Resolve<IA4SClientService>().NumberOfTilesForCatalogPortrait;

                    for (var i = 1; i < maxTiles; i++)
                    {
                        _numberOfTilesInCatalogPortraitValues.Add(new NumberOfCatalogTileValue(i));
                    }

                    _numberOfTilesInCatalogPortraitValues.Add(new NumberOfCatalogTileValue(maxTiles, "MaxTiles".Translate(maxTiles)));
                }
                return _numberOfTilesInCatalogPortraitValues;
            }
        }

        /// <summary>
        /// Stores the list instance chosen in the picker; the constructor makes sure a stored
        /// choice points into the current list.
        /// </summary>
        public NumberOfCatalogTileValue SelectedTilesForCatalogPortrait
        {
            get => _settings.SelectedTilesForCatalogPortrait;
            set
            {
                _settings.SelectedTilesForCatalogPortrait = value;
                RaisePropertyChanged(() => SelectedTilesForCatalogPortrait);
                SaveChanges(_settings);
            }
        }
        
        public List<NumberOfCatalogTileValue> NumberOfTilesForCatalogLandscapeValues
        {
            get
            {
                // Same construction as the portrait list, using the landscape maximum.
                if (_numberOfTilesInCatalogLandscapeValues == null)
                {
                    _numberOfTilesInCatalogLandscapeValues = new List<NumberOfCatalogTileValue>();
                    var maxTiles = Mvx.IoCProvider.Resolve<IA4SClientService>().NumberOfTilesForCatalogLandscape;

                    for (var i = 1; i < maxTiles; i++)
                    {
                        _numberOfTilesInCatalogLandscapeValues.Add(new NumberOfCatalogTileValue(i));
                    }

                    _numberOfTilesInCatalogLandscapeValues.Add(new NumberOfCatalogTileValue(maxTiles, "MaxTiles".Translate(maxTiles)));
                }
                return _numberOfTilesInCatalogLandscapeValues;
            }
        }

        public NumberOfCatalogTileValue SelectedTilesForCatalogLandscape
        {
            get => _settings.SelectedTilesForCatalogLandscape;
            set
            {
                _settings.SelectedTilesForCatalogLandscape = value;
                RaisePropertyChanged(() => SelectedTilesForCatalogLandscape);
                SaveChanges(_settings);
            }
        }

        public bool ItemDescriptionInCustomerLanguage
        {
            get => _settings.ItemDescriptionInCustomerLanguage;
            set
            {
                _settings.ItemDescriptionInCustomerLanguage = value;
                RaisePropertyChanged(() => ItemDescriptionInCustomerLanguage);
                SaveChanges(_settings);
            }
        }

        public bool HideFreeFieldsOnItemView
        {
            get => _settings.HideFreeFieldsOnItemView;
            set
            {
                _settings.HideFreeFieldsOnItemView = value;
                RaisePropertyChanged(() => HideFreeFieldsOnItemView);
                SaveChanges(_settings);
            }
        }
    }
}
