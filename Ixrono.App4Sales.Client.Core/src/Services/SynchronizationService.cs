/*
 * Synchronizes the app's local store with the back office through REST calls. CustomUpdate stores
 * the settings and callbacks in fields that every helper reads, checks the license, and then runs
 * a fixed order of steps: user profile, items, item pictures, customers, dashboards, lookbooks, a
 * cache refresh, and storing the sync result. Each step first passes ShouldRun on its SyncInfo.
 * Lists are fetched page by page through SyncBatch, and images are fetched in parallel through
 * DownloadImages. In update mode, MergeList joins the changed records with the local copies, while
 * a full run replaces the local copies outright. Per-area progress and failures go to the
 * callbacks rather than being thrown to the caller.
 */
using MvvmCross;
using Ixrono.App4Sales.Client.Core.Exceptions;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Core.Settings;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Enums;
using Ixrono.App4Sales.Client.Models.Interfaces;
using Ixrono.App4Sales.Client.Models.Responses;
using Ixrono.MvvmcrossEx.Core.Exceptions;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Ixrono.MvvmcrossEx.Core.Interfaces;
using Ixrono.MvvmcrossEx.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Ixrono.App4Sales.Client.Core.Services
{
    /// <summary>
    /// Keeps the last SynchronizationResult, which holds per-area counts and sync times, and raises
    /// change notifications through NotifyPropertyChanged when it is replaced.
    /// </summary>
    public class SynchronizationService : NotifyPropertyChanged, ISynchronizationService
    {
        /// <summary>
        /// Resolves its services from the MvvmCross IoC container, so those services must be
        /// registered before this is constructed. Refresh starts loading the stored result without
        /// being awaited.
        /// </summary>
        public SynchronizationService()
        {
            Log.Debug($"[{DateTime.Now.TimeOfDay:G}] SynchronizationService started");

            _restService = Mvx.IoCProvider.Resolve<IRestService>();
            _storageService = Mvx.IoCProvider.Resolve<IStorageService>();
            _orderService = Mvx.IoCProvider.Resolve<IOrderService>();
            _settingsService = Mvx.IoCProvider.Resolve<ISettingsService>();
            Refresh();

            Log.Debug($"[{DateTime.Now.TimeOfDay:G}] SynchronizationService started");
        }

        /// <summary>
        /// Until a stored result has been assigned, readers get a new empty SynchronizationResult
        /// rather than null.
        /// </summary>
        public SynchronizationResult SynchronizationResult
        {
            get => _synchronizationResult ?? new SynchronizationResult();
            set => SetProperty(()=> SynchronizationResult, ref _synchronizationResult, value);
        }

        /// <summary>
        /// Loads the stored SynchronizationResult, whose LastSyncDate values drive the incremental
        /// requests in update mode.
        /// </summary>
        public async void Refresh()
        {
            SynchronizationResult = await _storageService.GetObjectAsync<SynchronizationResult>();
        }

        /// <summary>
        /// Settings (true, false) select a full run: UpdateOnly is off, so every list is downloaded
        /// completely and replaces the local copy.
        /// </summary>
        public async Task FullUpdate(UpdateCallback onUpdate, ErrorCallback onError)
        {
            await CustomUpdate(new SynchronizationSettings(true, false), onUpdate, onError);
        }

        /// <summary>
        /// Settings (true, true) select an incremental run: lists are asked only for changes since
        /// the last sync date and are merged into local data.
        /// </summary>
        public async Task Update(UpdateCallback onUpdate, ErrorCallback onError)
        {
            await CustomUpdate(new SynchronizationSettings(true, true), onUpdate, onError);
        }

        /// <summary>
        /// Steps run one after another, and several of them depend on that order. SyncItems reads
        /// SynchronizationResult.ItemsSyncInfo before updating it, and the cache refresh and final
        /// store come after all data has been written.
        /// </summary>
        public async Task CustomUpdate(SynchronizationSettings settings, UpdateCallback onUpdate, ErrorCallback onError)
        {
            // These fields are overwritten on every call, so each helper reports to the callbacks
            // of the latest call.
            _synchronizationSettings = settings;
            _onUpdate = onUpdate;
            _onError = onError;

            // no settings, nothing to sync
            if (_synchronizationSettings == default)
            {
                return;
            }

            // A failure to prepare directories is only logged and does not stop the sync.
            try
            {
                // (Re)create the storage directories for easy cleanup
                _storageService.CreateAdministrationDirectories(_storageService.Current?.StorageId);
                _storageService.ClearDirectory("temp");
            }
            catch (Exception exception)
            {
                Log.Error("Failed to clear directory temp", exception);
            }

            // An expired license reports LicenseExpiredException under the UserProfile entry and
            // ends the run before any data is fetched. A null license response does not stop the
            // run.
            var license = await Mvx.IoCProvider.Resolve<IRealTimeDataService>().LicenseCheck();
            if (license?.Expired ?? false)
            {
                onError(settings.UserProfile, new LicenseExpiredException("LicenseExpired".Translate()));
                return;
            }

            await SyncUserProfile();
            await SyncItems();
            await SyncItemPictures();
            await SyncCustomers();
            // Dashboards are saved as files in the customers' dashboard folder, so their base64
            // content is written to disk and blanked in the returned list.
            await SyncBatch<Dashboard>(Routes.Dashboards, settings.Dashboards, saveAsFile: true, directory: Folder.CustomersDashboards);
            await SyncLookbooks();
            // The cache is refreshed once after all steps, so data written by any step reaches the
            // cache only at this point.
            await _storageService.RefreshCacheAsync();
            await _storageService.StoreObjectAsync(SynchronizationResult);
        }

        #region Syncing

        /// <summary>
        /// Progress runs from 1 to 5 of a total of 6, one step per stored object (profile, order
        /// types, note types, shipping costs, new-customer definition), and then Finished is
        /// reported after the translations are saved. Any exception ends this step through
        /// _onError. A RestException is first turned into a plain Exception carrying its error
        /// message.
        /// </summary>
        private async Task SyncUserProfile()
        {
            if (!ShouldRun(_synchronizationSettings.UserProfile))
            {
                return;
            }

            try
            {
                var totalCount = 6;
                var currentCount = 1;
                _onUpdate?.Invoke(_synchronizationSettings.UserProfile, SyncStatus.InProgress, currentCount++, totalCount);
                var response = await Get<UserProfileResponse>(Routes.UserProfile);
                // Without a profile nothing else in this step is stored, and the error goes to the
                // UserProfile entry.
                if (response == default)
                {
                    _onError?.Invoke(_synchronizationSettings.UserProfile, new ArgumentNullException(nameof(response), "The user profile could not be loaded from the backoffice"));
                    return;
                }

                //download images
                await UpdateImage(Folder.Images, "Logo", response.Logo);
                // UpdateImage swallows its own errors, so a bad or missing image never stops the
                // profile sync.
                await UpdateImage(Folder.Images, "Footer", response.Footer);
                await UpdateImage(Folder.Images, "AdditionalImage", response.AdditionalImage);
                await UpdateImage(Folder.Images, "NoImageAvailable", response.NoImageAvailable);

                // Save user profile
                _storageService.UserProfile = response.UserProfile;
                await _storageService.StoreObjectAsync(_storageService.UserProfile);
                _onUpdate?.Invoke(_synchronizationSettings.UserProfile, SyncStatus.InProgress, currentCount++, totalCount);

                var orderTypes = await Get<List<OrderType>>(Routes.OrderTypes);
                await _storageService.StoreListAsync(orderTypes);
                // The default order type is chosen after the new list is stored. UpdateOrderTypes
                // then receives the possibly changed default.
                await SetDefaultOrderType(orderTypes);

                // Update selected order type, if any
                _orderService.UpdateOrderTypes(_settingsService.OrderSettings.DefaultOrderType);
                _onUpdate?.Invoke(_synchronizationSettings.UserProfile, SyncStatus.InProgress, currentCount++, totalCount);

                var customerNoteTypes = await Get<List<CustomerNoteType>>(Routes.CustomerNoteTypes);
                await _storageService.StoreListAsync(customerNoteTypes);
                _onUpdate?.Invoke(_synchronizationSettings.UserProfile, SyncStatus.InProgress, currentCount++, totalCount);

                var shippingCosts = await Get<List<ShippingCosts>>(Routes.ShippingCosts);
                await _storageService.StoreListAsync(shippingCosts);
                _onUpdate?.Invoke(_synchronizationSettings.UserProfile, SyncStatus.InProgress, currentCount++, totalCount);

                var toImport = await Get<List<NewCustomerGroup>>(Routes.NewCustomerDefinition);
                await _storageService.StoreListAsync(toImport);
                _onUpdate?.Invoke(_synchronizationSettings.UserProfile, SyncStatus.InProgress, currentCount++, totalCount);

                // Translations are grouped by lower-cased language code, and the duplicates within
                // a group are removed by upper-cased key. Each group is stored under the
                // upper-cased code. For example, rows for "nl" and "NL" with keys "Save" and
                // "SAVE" end up as one entry "NL" holding only the first "Save" row.
                var dict = new AppTranslations();
                var translations = await Get<List<AppTranslation>>(Routes.Translations);

                var translationDictionary = translations
                    ?.GroupBy(x => x.LanguageCode.ToLower())
                    ?.ToDictionary
                    (
                        e => e.Key,
                        v => v.DistinctBy(e => e.Key.ToUpperInvariant())
                    );
                
                foreach (var kvp in translationDictionary)
                {
                    dict.Add(kvp.Key.ToUpperInvariant(), kvp.Value.ToList());
                }

                // The translation dictionary is stored after all other profile data. Finished is
                // reported only when every request in this step has succeeded.
                await _storageService.StoreObjectAsync(dict, null, null, true);

                _onUpdate?.Invoke(_synchronizationSettings.UserProfile, SyncStatus.Finished);
            }
            catch (RestException exception)
            {
                Log.Error("Error in user profile sync", exception);
                _onError?.Invoke(_synchronizationSettings.UserProfile, new Exception(exception.GetErrorMessage()));
            }
            catch (Exception exception)
            {
                Log.Error("Error in user profile sync", exception);
                _onError?.Invoke(_synchronizationSettings.UserProfile, exception);
            }
        }

        /// <summary>
        /// In update mode, the basic item info changed since ItemsSyncInfo.LastSyncDate is applied
        /// to the loaded local items before full items are requested. Once items are processed, the
        /// matrix, item classes and price lists follow. Their activation is copied from the Items
        /// flag.
        /// </summary>
        private async Task SyncItems()
        {
            if (!ShouldRun(_synchronizationSettings.Items))
            {
                return;
            }

            // storage is captured by the local function SyncItemsAndFreeFields below, together
            // with localItems, items and the active code set.
            var storage = Mvx.IoCProvider.Resolve<IItemService>();

            var awaitTasks = new List<Task>();

            // Load local items
            var localItems = await storage.LoadItems();

            // When updating, only sync the changed basic info
            if (_synchronizationSettings.UpdateOnly)
            {
                var matrixItems = await SyncBatch<ItemBasicInfo>(Routes.ItemsBasic, _synchronizationSettings.Items, SynchronizationResult.ItemsSyncInfo?.LastSyncDate);
                localItems.UpdateBasicInfo(matrixItems);
            }

            // Retrieve active product codes
            List<string> activeItemCodesResult = default;
            // A failed active-codes request is swallowed here. The set below then falls back to
            // the local codes.
            try
            {
                activeItemCodesResult = await Get<List<string>>(Routes.ItemsActive);
            }
            catch
            {
                //no front end logging needed here, but dont break the current sync action
            }

             // Codes are lower-cased for case-insensitive matching. If the server returns no
             // codes, or the call fails, the local item codes are counted and nothing is dropped.
             var activeItemCodes = activeItemCodesResult?.Count > 0 ? new HashSet<string>(activeItemCodesResult.Select(x => x.ToLower())) : new HashSet<string>(localItems.Select(x => x.ItemCodeToLower));


            // In update mode this returns only the items changed since the last item sync. In a
            // full run it returns all items.
            var items = await SyncBatch<Item>(Routes.Items, _synchronizationSettings.Items, SynchronizationResult.ItemsSyncInfo?.LastSyncDate);

            // In a full run where the server returns no items, nothing is stored and ItemsSyncInfo
            // keeps its old value. In update mode with no changes, only inactive items are pruned.
            if (items?.Count > 0 || _synchronizationSettings.UpdateOnly)
            {
                //are there changes?
                if (items?.Count > 0)
                {
                    awaitTasks.Add(SyncItemsAndFreeFields());
                }

                else
                {
                    // With no changed items, Items and FreeFields are reported as Saving and then
                    // Finished, using the active-code count as both done and total.
                    _onUpdate?.Invoke(_synchronizationSettings.Items, SyncStatus.Saving, activeItemCodes.Count, activeItemCodes.Count);
                    _onUpdate?.Invoke(_synchronizationSettings.FreeFields, SyncStatus.Saving, activeItemCodes.Count, activeItemCodes.Count);

                    //remove all items that are not found in the active codes
                    if (localItems.RemoveAll(x => !activeItemCodes.Contains(x.ItemCodeToLower)) > 0)
                    {
                        // The item folder is cleared before storing, so files for removed items do
                        // not remain.
                        _storageService.ClearDirectory(Folder.Items);
                        await storage.StoreItems(localItems);
                    }

                    _onUpdate?.Invoke(_synchronizationSettings.Items, SyncStatus.Finished, activeItemCodes.Count, activeItemCodes.Count);
                    _onUpdate?.Invoke(_synchronizationSettings.FreeFields, SyncStatus.Finished, activeItemCodes.Count, activeItemCodes.Count);
                }

                // These three run concurrently with SyncItemsAndFreeFields when that was started.
                // Each gets its activation from the Items setting.
                awaitTasks.Add(SyncMatrix());
                awaitTasks.Add(SyncItemClasses());
                awaitTasks.Add(SyncPriceLists());

                // Task.WaitAll runs inside Task.Run so the wait blocks a pool thread instead of
                // the caller's context.
                await Task.Run(() => Task.WaitAll(awaitTasks.ToArray()));

                // Orders are refreshed only after items, matrix, classes and price lists have all
                // finished.
                await _orderService.RefreshItemsOnOrders(true);

                // The item count recorded is the size of the active code set. The sync time
                // recorded here becomes LastSyncDate for the next update run.
                SynchronizationResult.ItemsSyncInfo = new SyncInfoBase(activeItemCodes.Count, DateTime.Now);
                await _storageService.StoreObjectAsync(SynchronizationResult);
            }

            // Merges the changed items into the local items and drops inactive ones. It then syncs
            // free fields and rewrites both folders. Progress for both is reported against the
            // active-code count.
            async Task SyncItemsAndFreeFields()
            {
                // Excl-VAT prices are computed before merging, so only items fresh from the server
                // are recalculated.
                items.CalculateExclVatPrices();
                items = await MergeList(async () => localItems, items);
                // Items are pruned only when the server really returned active codes. With the
                // local fallback set, every item is kept.
                if (activeItemCodesResult?.Count > 0)
                    items.RemoveAll(x => !activeItemCodes.Contains(x.ItemCodeToLower));

                // Free fields follow the Items activation and use the same LastSyncDate as items.
                _synchronizationSettings.FreeFields.Activated = _synchronizationSettings.Items.Activated;
                var freeFields = await SyncBatch<FreeFields>(Routes.FreeFields, _synchronizationSettings.FreeFields, SynchronizationResult.ItemsSyncInfo?.LastSyncDate);
                freeFields = await MergeList(storage.LoadFreeFieldsFull, freeFields);

                _onUpdate?.Invoke(_synchronizationSettings.Items, SyncStatus.Saving, activeItemCodes.Count, activeItemCodes.Count);
                _onUpdate?.Invoke(_synchronizationSettings.FreeFields, SyncStatus.Saving, activeItemCodes.Count, activeItemCodes.Count);

                // Each folder is cleared right before its list is stored, so the stored files
                // match the merged list exactly.
                _storageService.ClearDirectory(Folder.Items);
                await storage.StoreItems(items);

                _storageService.ClearDirectory(Folder.ItemsFreeFields);
                await storage.StoreFreeFields(freeFields);

                _onUpdate?.Invoke(_synchronizationSettings.Items, SyncStatus.Finished, activeItemCodes.Count, activeItemCodes.Count);
                _onUpdate?.Invoke(_synchronizationSettings.FreeFields, SyncStatus.Finished, activeItemCodes.Count, activeItemCodes.Count);
            }
        }

        /// <summary>
        /// Price lists are fetched since the item LastSyncDate and merged with the locally stored
        /// lists. SaveList writes them only if the PriceLists entry recorded no error.
        /// </summary>
        private async Task SyncPriceLists()
        {
            _synchronizationSettings.PriceLists.Activated = _synchronizationSettings.Items.Activated;

            var priceLists = await SyncBatch<PriceList>(Routes.PriceLists, _synchronizationSettings.PriceLists, SynchronizationResult.ItemsSyncInfo?.LastSyncDate);

            var storage = Mvx.IoCProvider.Resolve<IItemService>();
            priceLists = await MergeList(storage.GetPriceLists, priceLists);
            _onUpdate?.Invoke(_synchronizationSettings.PriceLists, SyncStatus.Saving, priceLists.Count, priceLists.Count);
            await SaveList(priceLists, _synchronizationSettings.PriceLists);
            _onUpdate?.Invoke(_synchronizationSettings.PriceLists, SyncStatus.Finished, priceLists.Count, priceLists.Count);
        }

        /// <summary>
        /// No lastUpdated is passed, so in update mode SyncBatch sends its fixed fallback date. The
        /// result is stored as returned, without merging.
        /// </summary>
        private async Task SyncMatrix()
        {
            _synchronizationSettings.Matrix.Activated = _synchronizationSettings.Items.Activated;

            var items = await SyncBatch<Matrix>(Routes.Matrix, _synchronizationSettings.Matrix);

            var storage = Mvx.IoCProvider.Resolve<IItemService>();
            await storage.StoreMatrixes(items);
        }

        /// <summary>
        /// Item classes follow the same pattern as price lists: fetch changes since the item sync
        /// date, merge with the local classes, then save unless the entry has an error.
        /// </summary>
        private async Task SyncItemClasses()
        {
            _synchronizationSettings.ItemClasses.Activated = _synchronizationSettings.Items.Activated;

            var itemClasses = await SyncBatch<ItemClass>(Routes.ItemClasses, _synchronizationSettings.ItemClasses, SynchronizationResult.ItemsSyncInfo?.LastSyncDate);

            var storage = Mvx.IoCProvider.Resolve<IItemService>();
            itemClasses = await MergeList(storage.GetItemClasses, itemClasses);
            _onUpdate?.Invoke(_synchronizationSettings.ItemClasses, SyncStatus.Saving, itemClasses.Count, itemClasses.Count);
            await SaveList(itemClasses, _synchronizationSettings.ItemClasses);
            _onUpdate?.Invoke(_synchronizationSettings.ItemClasses, SyncStatus.Finished, itemClasses.Count, itemClasses.Count);
        }

        /// <summary>
        /// Local picture sync info is compared with the server's list by (UniqueId, Hash) pairs.
        /// Changed or new pictures are downloaded in batches, and the sync info is saved after each
        /// batch. Any exception is reported under ItemPictures.
        /// </summary>
        private async Task SyncItemPictures()
        {
            if (!ShouldRun(_synchronizationSettings.ItemPictures))
            {
                return;
            }
            _onUpdate?.Invoke(_synchronizationSettings.ItemPictures, SyncStatus.InProgress, 0);

            var storage = Mvx.IoCProvider.Resolve<IItemService>();

            try
            {
                var pictureInfo = await Get<List<MultiMediaFileInfo>>(Routes.ItemPictures);
                var pictureInfoSet = pictureInfo.Select(e => (e.UniqueId, e.Hash)).ToHashSet();
                var pictureInfoLocal = storage.GetItemPictureSyncInfo();
                var pictureInfoLocalSet = pictureInfoLocal.Select(e => (e.UniqueId, e.Hash)).ToHashSet();

                // A picture is downloaded when its hash is set and the local info has no entry
                // with the same id and hash. A changed hash therefore triggers a new download.
                var downloadList = pictureInfo.Where(x => x.Hash != default && !pictureInfoLocalSet.Contains((x.UniqueId, x.Hash))).ToList();
                // Local entries whose (id, hash) pair is missing on the server are removed by
                // UniqueId. This covers both deleted pictures and those with a new hash, whose old
                // files are deleted before the new download.
                var removeableList = new HashSet<string>(pictureInfoLocal.Where(x => !pictureInfoSet.Contains((x.UniqueId, x.Hash))).Select(x => x.UniqueId));

                foreach (var unique in removeableList)
                {
                    await _storageService.DeleteFileAsync(Folder.ImagesItems, unique, ".jpg");
                }

                var count = 0;
                // For example, 600 downloads run as batches of 250, 250 and 100. Skip is 0, 250
                // and 500, and count ends at 750, which ends the loop.
                var batchSize = 250;
                var downloadResult = new List<MultiMediaFileInfo>();
                // The result starts with the local entries that stay valid, and each batch adds
                // its successful downloads.
                downloadResult.AddRange(pictureInfoLocal.Where(x => !removeableList.Contains(x.UniqueId)));

                while (count < downloadList.Count)
                {
                    var data = downloadList.Skip(count).Take(batchSize).ToList();
                    var download = await DownloadImages(_synchronizationSettings.ItemPictures, data, count, downloadList.Count, Routes.DownloadItemPicture, Folder.ImagesItems);
                    downloadResult.AddRange(download);
                    count += batchSize;
                    _onUpdate?.Invoke(_synchronizationSettings.ItemPictures, SyncStatus.Saving, downloadList.Count, downloadList.Count);
                    // Saving after every batch keeps the stored sync info in step with the files
                    // already written.
                    await storage.SaveItemPictureSyncInfo(downloadResult);
                }

                _onUpdate?.Invoke(_synchronizationSettings.ItemPictures, SyncStatus.Saving, downloadList.Count, downloadList.Count);
                await storage.SaveItemPictureSyncInfo(downloadResult);
                _onUpdate?.Invoke(_synchronizationSettings.ItemPictures, SyncStatus.Finished, downloadResult.Count, downloadResult.Count);
            }
            catch (Exception exception)
            {
                _onError?.Invoke(_synchronizationSettings.ItemPictures, exception);
            }
        }

        /// <summary>
        /// Changed customers are merged with the full local list and stored alongside payment
        /// conditions. Orders are then refreshed. CustomersSyncInfo records the customer count and
        /// the time after every run that passes ShouldRun.
        /// </summary>
        private async Task SyncCustomers()
        {
            if (!ShouldRun(_synchronizationSettings.Customers))
            {
                return;
            }

            var awaitTasks = new List<Task>();

            var customerService = Mvx.IoCProvider.Resolve<ICustomerService>();

            // The customer LastSyncDate limits the request to changes in update mode. A full run
            // ignores it.
            var customers = await SyncBatch<Customer>(Routes.Customers, _synchronizationSettings.Customers, SynchronizationResult.CustomersSyncInfo?.LastSyncDate);

            if (customers?.Count > 0 || _synchronizationSettings.UpdateOnly)
            {
                if (customers?.Count > 0)
                {
                    _onUpdate?.Invoke(_synchronizationSettings.Customers, SyncStatus.Saving);

                    // The folder is cleared after merging but before storing, so it holds only the
                    // merged set.
                    customers = await MergeList(customerService.GetCustomersFull, customers);
                    _storageService.ClearDirectory(Folder.Customers);

                    awaitTasks.Add(customerService.StoreCustomers(customers));
                    _onUpdate?.Invoke(_synchronizationSettings.Customers, SyncStatus.Finished, customers.Count, customers.Count);
                }
                else
                {
                    _onUpdate?.Invoke(_synchronizationSettings.Customers, SyncStatus.Finished);
                }


                // Payment conditions are synced only when customers changed or in update mode, and
                // their activation follows the Customers flag.
                awaitTasks.Add(SyncPaymentConditions());

                await Task.Run(() => Task.WaitAll(awaitTasks.ToArray()));

                await _orderService.RefreshCustomerOnOrders(true);

                _onUpdate?.Invoke(_synchronizationSettings.Customers, SyncStatus.Finished, customers.Count, customers.Count);
            }

            // The stored count is the number of customers returned by this run. In update mode
            // that is the merged total when there were changes.
            SynchronizationResult.CustomersSyncInfo = new SyncInfoBase(customers.Count, DateTime.Now);
            await _storageService.StoreObjectAsync(SynchronizationResult);
        }

        /// <summary>
        /// Payment conditions are always fetched as a full list, with no lastUpdated passed.
        /// SaveList skips the write if this entry recorded an error.
        /// </summary>
        private async Task SyncPaymentConditions()
        {
            _synchronizationSettings.PaymentConditions.Activated = _synchronizationSettings.Customers.Activated;

            var paymentConditions = await SyncBatch<PaymentCondition>(Routes.PaymentConditions, _synchronizationSettings.PaymentConditions);
            await SaveList(paymentConditions, _synchronizationSettings.PaymentConditions);
        }

        /// <summary>
        /// Editions and mood pictures are synced one after the other. Both lists are saved under
        /// the Lookbooks entry, and the home edition id is then updated on the current
        /// administration. A RestException is reported with its error message.
        /// </summary>
        private async Task SyncLookbooks()
        {
            if (!ShouldRun(_synchronizationSettings.Lookbooks))
            {
                return;
            }

            _onUpdate?.Invoke(_synchronizationSettings.Lookbooks, SyncStatus.InProgress);

            try
            {
                // Each call removes outdated image files, downloads new ones, and returns the full
                // server list, which is what gets saved.
                var editions = await SyncLookbookItems<Edition>(_synchronizationSettings.Lookbooks, Routes.Editions, Routes.DownloadEditionPicture, Folder.ImagesEditions);
                var moodPictures = await SyncLookbookItems<MoodPicture>(_synchronizationSettings.Lookbooks, Routes.MoodPictures, Routes.DownloadMoodPicture, Folder.ImagesMoodPictures);

                _onUpdate?.Invoke(_synchronizationSettings.Lookbooks, SyncStatus.Saving, editions.Count + moodPictures.Count, editions.Count + moodPictures.Count);

                // SaveList writes nothing if a download or fetch has marked the Lookbooks entry
                // with an error.
                await SaveList(editions, _synchronizationSettings.Lookbooks);
                await SaveList(moodPictures, _synchronizationSettings.Lookbooks);

                _onUpdate?.Invoke(_synchronizationSettings.Lookbooks, SyncStatus.Finished, editions.Count + moodPictures.Count, editions.Count + moodPictures.Count);

                #region check if homeEdition

                // The home edition is used only if it has mood pictures or sub-editions.
                // Otherwise, the stored id is cleared.
                var homeEdition = editions?.FirstOrDefault(x => x.IsHomeEdition);

                if (homeEdition?.MoodPictures?.Count > 0 || homeEdition?.SubEditions?.Count > 0)
                {
                    _storageService.Current.HomeEditionId = homeEdition?.EditionId;
                }
                else
                {
                    _storageService.Current.HomeEditionId = default;
                }

                // The administration object is saved whether the id was set or cleared.
                await _storageService.SaveAdministrationsObject();

                #endregion
                editions = null;
                moodPictures = null;
            }
            catch (RestException exception)
            {
                _onError?.Invoke(_synchronizationSettings.Lookbooks, new Exception(exception.GetErrorMessage()));
            }
            catch (Exception exception)
            {
                _onError?.Invoke(_synchronizationSettings.Lookbooks, exception);
            }
        }

        #endregion

        #region Data transition

        /// <summary>
        /// Compares server and local entries by (UniqueId, Hash) pairs. Image files for pairs no
        /// longer on the server are deleted, and pictures whose pair is new are downloaded. The
        /// server list is returned whether or not every download succeeded.
        /// </summary>
        async Task<List<TObject>> SyncLookbookItems<TObject>(SyncInfo syncInfo, string route, string routeDownload, string folderName) where TObject : MultiMediaFileInfo, new()
        {
            // Get all items from server
            var fromServer = await Get<List<TObject>>(route);

            // Get UniqueIds
            var fromServerSet = fromServer.Select(e => (e.UniqueId, e.Hash)).ToHashSet();

            // Get all local items
            var local = await _storageService.GetListAsync<TObject>();

            // Get UniqueIds
            var localSet = local.Select(e => (e.UniqueId, e.Hash)).ToHashSet();

            //new/updated
            var downloadList = fromServer.Where(x => x.Hash != default && !localSet.Contains((x.UniqueId, x.Hash))).ToList();

            // remove all images present in the directory that are no longer present on server
            var removeableList = new HashSet<string>(localSet.Where(x => !fromServerSet.Contains((x.Item1, x.Item2))).Select(x => x.Item1));
            foreach (var unique in removeableList)
            {
                await _storageService.DeleteFileAsync(folderName, unique, ".jpg");
            }

            // All downloads here run in one batch, with progress counted from 0 to the download
            // count.
            await DownloadImages(syncInfo, downloadList, 0, downloadList.Count, routeDownload, folderName);

            return fromServer;
        }

        /// <summary>
        /// Fetches a list page by page and returns every record received. It returns null when the
        /// entry is not activated. On a failure it reports the error and returns the records
        /// fetched so far. An onUpdate of null means the stored _onUpdate callback is used.
        /// </summary>
        private async Task<List<TObject>> SyncBatch<TObject>(string route, SyncInfo syncInfo, DateTime? lastUpdated = null, UpdateCallback onUpdate = null, bool saveAsFile = false, string directory = null)
        {
            if (onUpdate == default)
            {
                onUpdate = _onUpdate;
            }

            if (!ShouldRun(syncInfo))
            {
                return default;
            }

            // The whole paging loop runs on a pool thread. Progress and error callbacks may
            // therefore be called from that thread.
            return await Task.Run(async () =>
            {
                int? count = 0;
                // A missing lastUpdated is replaced by a fixed early date, formatted to the
                // minute. It is sent only in update mode.
                var lastUpdatedValue = (lastUpdated ?? new DateTime(1980, 1, 1)).ToString("yyyy-MM-dd HH:mm");
                try
                {
                    // In update mode the count request gets the same lastUpdated filter as the
                    // pages, so the count matches the number of changed records. A failed count
                    // request is only logged, and count stays 0.
                    var countParam = !_synchronizationSettings.UpdateOnly ? default : new List<RestParam>
                    {
                        new RestParam("lastUpdated", lastUpdatedValue)
                    };
                    var countResponse = await Get<ResponseCount>($"{route}{Routes.Count}", countParam);
                    if (countResponse != default)
                    {
                        count = countResponse.Count;
                        onUpdate?.Invoke(syncInfo, SyncStatus.InProgress, 0, count);
                    }
                }
                catch (Exception exception)
                {
                    Log.Error("Failed to retrieve the total count for route " + route, exception);
                }

                // skip grows by the actual page size. For example, with a count of 1200 and pages
                // of 500, skip becomes 500, 1000 and then 1200, and the loop stops without asking
                // for a fourth page.
                var skip = 0;
                var result = new List<TObject>();
                try
                {
                    while (true)
                    {
                        List<RestParam> parameters;
                        if (!_synchronizationSettings.UpdateOnly)
                        {
                            parameters = new List<RestParam> { new RestParam("skip", skip) };
                        }
                        else
                        {
                            parameters = new List<RestParam>
                            {
                                new RestParam("skip", skip),
                                new RestParam("lastUpdated", lastUpdatedValue)
                            };
                        }

                        var response = await Get<List<TObject>>(route, parameters);
                        if (response?.Count > 0)
                        {
                            // update
                            if (saveAsFile)
                            {
                                // Base64 payloads are written to disk and blanked before the page
                                // is added, so the result holds no file content.
                                await SaveAsBase64File(response, directory);
                            }

                            result.AddRange(response);
                            skip += response.Count;
                            onUpdate?.Invoke(syncInfo, SyncStatus.InProgress, skip, count);

                            // Without a count, pages are asked until one comes back empty.
                            if (count > 0 && skip >= count)
                            {
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }

                    onUpdate?.Invoke(syncInfo, SyncStatus.Finished, skip, count);
                    // The last-updated mark for this type is set only when paging finished without
                    // an exception.
                    SynchronizationResult.SetLastUpdated<TObject>();
                    return result;
                }
                catch (RestException exception)
                {
                    Log.Error("Sync failed for route " + route, exception);
                    _onError?.Invoke(syncInfo, new Exception(exception.GetErrorMessage()));
                }
                catch (Exception exception)
                {
                    Log.Error("Sync failed for route " + route, exception);
                    _onError?.Invoke(syncInfo, exception);
                }
                // Reached only after an exception. Pages fetched before the failure are returned.
                return result;
            });
        }

        /// <summary>
        /// Starts one download per request and waits until every callback has run. It returns the
        /// requests whose data was stored. currentCount is an offset shared with the callbacks, so
        /// progress continues from earlier batches.
        /// </summary>
        private async Task<List<TObject>> DownloadImages<TObject>(SyncInfo syncInfo, List<TObject> downloadRequests, int currentCount, int totalCount, string route, string folderName)
            where TObject : MultiMediaFileInfo, new()
        {

            //always first report that we started
            _onUpdate?.Invoke(syncInfo, SyncStatus.InProgress, currentCount, totalCount);

            var downloaded = 0;
            var resultList = new List<TObject>();

            foreach (var x in downloadRequests)
            {
                // DownloadData takes a completion callback. Callbacks may run concurrently, so the
                // counters use Interlocked and the result list is locked.
                _restService.DownloadData($"{route}/{x.Hash}", async (usedRoute, data) =>
                {
                    // Both counters rise for every completed download, failed or not. Otherwise,
                    // the wait loop below would never end after a failure.
                    Interlocked.Increment(ref currentCount);
                    Interlocked.Increment(ref downloaded);

                    // A download counts as successful only with no error message, a non-empty
                    // body, and a successful store under the request's UniqueId.
                    if (string.IsNullOrEmpty(data.Error?.Message) && data?.Result?.Length > 0 &&
                        await _storageService.StoreFileAsync(folderName, x.UniqueId, data.Result, ".jpg"))
                    {
					    // Explicitly set to null to help cleanup
                        data = null;
                        
						// Lock, as the download callbacks may add concurrently
                        lock (resultList)
                        {
                            resultList.Add(x);
                        }

                        _onUpdate?.Invoke(syncInfo, SyncStatus.InProgress, currentCount, totalCount);
                    }
                });
            }

            // Polls every 200 ms until a callback has been counted for each request.
            while (downloaded < downloadRequests.Count)
            {
                // let the taskmanager do something else while we wait for the images to be completed
                await Task.Delay(200);
            }

            // Possibly very heavy on the processor, but the app will crash if all images
            // are downloaded and nothing is cleaned in the memory
            GC.Collect();
            GC.WaitForPendingFinalizers();

            return resultList;
        }
 

        /// <summary>
        /// Reports NotActivated and returns false for a disabled entry. Otherwise, it reports
        /// InProgress and returns true. Each step gets its first status from here.
        /// </summary>
        private bool ShouldRun(SyncInfo syncInfo)
        {
            if (!syncInfo.Activated)
            {
                _onUpdate?.Invoke(syncInfo, SyncStatus.NotActivated);
                return false;
            }
            _onUpdate?.Invoke(syncInfo, SyncStatus.InProgress);
            return true;
        }

        /// <summary>
        /// Only items implementing IBase64File with non-blank content are written. The file is
        /// named after UniqueId and Extension.
        /// </summary>
        private async Task SaveAsBase64File<TObject>(List<TObject> data, string directory)
        {
            foreach (var x in data)
            {
                if (x is IBase64File model && !string.IsNullOrWhiteSpace(model.Content))
                {
                    await _storageService.StoreFileAsync(directory, model.UniqueId, Convert.FromBase64String(model.Content), model.Extension);
                    // Blanking the content keeps the base64 payload out of lists stored later.
                    model.Content = "";
                }
            }
        }

        /// <summary>
        /// A null list becomes an empty list. An activated entry without errors therefore replaces
        /// its stored list with an empty one, instead of keeping old data.
        /// </summary>
        private async Task SaveList<TObject>(List<TObject> data, SyncInfo syncInfo)
        {
            if (data == null)
            {
                data = new List<TObject>();
            }

            if (syncInfo.Activated && !syncInfo.HasError)
            {
                await _storageService.StoreListAsync(data);
            }
        }

        /// <summary>
        /// The current default order type is kept if its Id still exists in the new list.
        /// Otherwise, the first order type is used. An Id of -1 also falls back to the first one.
        /// Settings are stored only when a list was received.
        /// </summary>
        private async Task SetDefaultOrderType(List<OrderType> orderTypes, bool isApp4Customers = false)
        {
            var settings = _settingsService.OrderSettings;

            if (orderTypes != default)
            {
                // Filter order type if it is for App4Customer
                if (isApp4Customers)
                {
                    // For App4Customers, the first order type marked for it is taken, or else the
                    // one named "Order".
                    settings.DefaultOrderType = orderTypes.FirstOrDefault(x => x.App4Customers);
                    if (settings.DefaultOrderType == default)
                    {
                        settings.DefaultOrderType = orderTypes.FirstOrDefault(x => x.Name.IsEquals("Order"));
                    }
                }
                else
                {
                    settings.DefaultOrderType = orderTypes.FirstOrDefault(x => x.Id == settings.DefaultOrderType.Id);
                }

                // Check if selected order type is valid
                if (settings.DefaultOrderType == default || settings.DefaultOrderType.Id == -1)
                {
                    // This is null when the list is empty.
                    settings.DefaultOrderType = orderTypes.FirstOrDefault();
                }

                await _storageService.StoreObjectAsync(settings);
            }
        }

        #endregion

        #region Private helper methods

        /// <summary>
        /// Writes a base64 image under a fixed key, or deletes the file when the content is blank.
        /// Errors are ignored, so the caller always continues.
        /// </summary>
        private async Task UpdateImage(string folder, string storageKey, string content)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(content))
                {
                    await _storageService.DeleteFileAsync(folder, storageKey, ".jpg");
                    return;
                }

                await _storageService.StoreFileAsync(folder, storageKey, Convert.FromBase64String(content), ".jpg");
            }
            catch (Exception)
            {
                // Do nothing
            }
        }

        /// <summary>
        /// Retries failed requests, allowing maxRetries attempts in total with 500 ms between them.
        /// With the default of 3, attempts 1 and 2 fail and wait, and a failure on attempt 3 is
        /// rethrown. A null response is returned as is, without a retry.
        /// </summary>
        private async Task<TObject> Get<TObject>(string route, List<RestParam> parameters = default, int maxRetries = 3) where TObject : new()
        {
            var retries = 0;
            TObject response = default;
            while (retries < maxRetries)
            {
                retries++;
                try
                {
                    response = await _restService.Get<TObject>(route, parameters);
                    break;
                }
                catch
                {
                    if (retries == maxRetries)
                    {
                        throw;
                    }
                }
                await Task.Delay(500);
            }
            return response;
        }

        /// <summary>
        /// In update mode, local records with a UniqueId present in the server list are replaced.
        /// For example, local A, B, C and server B', D give A, C, B', D. In a full run, the server
        /// list is returned alone.
        /// </summary>
        private async Task<List<TObject>> MergeList<TObject>(Func<Task<List<TObject>>> localFunc, List<TObject> fromServer) where TObject : IIdentifier
        {
            if (_synchronizationSettings.UpdateOnly)
            {
                // Get UniqueIds
                var newIds = new HashSet<string>(fromServer.Select(x => x.UniqueId));

                // Load existing
                var fromDevice = await localFunc();

                // Get rid of all the entries we are about to replace with an update
                fromDevice.RemoveAll(x => newIds.Contains(x.UniqueId));

                // Server records go after the remaining local ones, so updated records move to the
                // end.
                fromDevice.AddRange(fromServer);
                return fromDevice;
            }

            return fromServer;
        }
        #endregion Private helper methods

        #region Fields

        /// <summary>
        /// Shared by all instances and used to log sync errors and start-up.
        /// </summary>
        static readonly Logger Log = new Logger(typeof(SynchronizationService));

        /// <summary>
        /// Resolved once in the constructor and used by every step.
        /// </summary>
        private IStorageService _storageService;
        private IRestService _restService;
        private IOrderService _orderService;
        private ISettingsService _settingsService;
        
        /// <summary>
        /// Set at the start of each CustomUpdate and read by every helper. Several helpers change
        /// the Activated flags on it during a run.
        /// </summary>
        private SynchronizationSettings _synchronizationSettings;
        private UpdateCallback _onUpdate;
        private ErrorCallback _onError;
        /// <summary>
        /// Backing field for SynchronizationResult. It is null until Refresh or a setter assigns
        /// it.
        /// </summary>
        private SynchronizationResult _synchronizationResult;

        #endregion
    }
}
