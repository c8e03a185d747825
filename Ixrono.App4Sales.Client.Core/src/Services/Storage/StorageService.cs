// ReSharper disable LoopCanBePartlyConvertedToQuery
namespace Ixrono.App4Sales.Client.Core.Services.Storage
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using Ixrono.App4Sales.Client.Core.Exceptions;
    using Ixrono.App4Sales.Client.Core.Interfaces;
    using Ixrono.App4Sales.Client.Core.Models;
    using Ixrono.App4Sales.Client.Core.Utils;
    using Ixrono.App4Sales.Client.Core.ViewModels;
    using Ixrono.App4Sales.Client.Models;
    using Ixrono.App4Sales.Client.Models.Enums;
    using Ixrono.App4Sales.Client.Models.Serialization;
    using Ixrono.MvvmcrossEx.Core.Interfaces;
    using Ixrono.MvvmcrossEx.Core.Models;
    using Ixrono.MvvmcrossEx.Core.Services;
    using Ixrono.MvvmcrossEx.Interfaces;
    using Ixrono.MvvmcrossEx.Models;
    using MvvmCross;
    using MvvmCross.Base;

    /// <inheritdoc />
    public sealed class StorageService : StorageServiceBase, IStorageService
    {
        private readonly IA4SClientService _clientService;
        private readonly IRestService _restService;

        #region FIELDS

        /// <summary>
        /// Static, so the loaded lists are shared by all instances and kept for the life of the
        /// process.
        /// </summary>
        private static List<Language> _loadedLanguages;

        private static List<Country> _loadedCountries;

        #endregion FIELDS

        #region PROPERTIES

        private UserProfile _userProfile;

        public UserProfile UserProfile
        {
            get => _userProfile;
            set => SetProperty(() => UserProfile, ref _userProfile, value);
        }

        private string _logoUrl;

        /// <inheritdoc />
        public string LogoUrl
        {
            // The path is computed on first read and then kept. RefreshCacheAsync recomputes all
            // four image paths when the administration changes.
            get => _logoUrl ?? (_logoUrl = GetImageUrl(Folder.Images, "Logo"));
            set => SetProperty(() => LogoUrl, ref _logoUrl, value);
        }

        private string _additionalImageUrl;

        /// <inheritdoc />
        public string AdditionalImageUrl
        {
            get => _additionalImageUrl ?? (_additionalImageUrl = GetImageUrl(Folder.Images, "AdditionalImage"));
            set => SetProperty(() => AdditionalImageUrl, ref _additionalImageUrl, value);
        }

        private string _noImageAvailableUrl;

        /// <inheritdoc />
        public string NoImageAvailableUrl
        {
            get => _noImageAvailableUrl ?? (_noImageAvailableUrl = GetImageUrl(Folder.Images, "NoImageAvailable"));
            set => SetProperty(() => NoImageAvailableUrl, ref _noImageAvailableUrl, value);
        }

        private string _footerUrl;

        /// <inheritdoc />
        public string FooterUrl
        {
            get => _footerUrl ?? (_footerUrl = GetImageUrl(Folder.Images, "Footer"));
            set => SetProperty(() => FooterUrl, ref _footerUrl, value);
        }

        private bool _activateContactPersonSelection;

        /// <inheritdoc />
        public bool ActivateContactPersonSelection
        {
            get => _activateContactPersonSelection;
            set => SetProperty(() => ActivateContactPersonSelection, ref _activateContactPersonSelection, value);
        }

        private Administrations _administrations;

        /// <inheritdoc />
        public Administrations Administrations
        {
            get => _administrations;
            set => SetProperty(() => Administrations, ref _administrations, value);
        }

        /// <inheritdoc />
        public Administration Current => Administrations?.Current;

        /// <inheritdoc />
        public override bool IsCacheEmpty =>
            !Cache.ContainsKey(nameof(CustomerLite)) || !Cache.ContainsKey(nameof(Item));

        /// <inheritdoc />
        public string Url =>
            string.IsNullOrWhiteSpace(Current?.Name)
            ? string.Empty
            : Path.Combine(_clientService.GetServerUrl(Current.Url), Current.Name);

        #endregion PROPERTIES

        /// <summary>
        /// Gets the files from directory asynchronous.
        /// </summary>
        /// <typeparam name="TObject">The type of the t object.</typeparam>
        /// <param name="directory">The directory.</param>
        /// <returns></returns>
        Task<List<TObject>> IStorageService.GetListAsync<TObject>(string directory)
        {
            // These explicit implementations only forward to the base class, so callers going
            // through IStorageService get the base behaviour unchanged.
            return base.GetListAsync<TObject>(directory);
        }

        /// <summary>
        /// Stores the list asynchronous.
        /// </summary>
        /// <typeparam name="TObject">The type of the t object.</typeparam>
        /// <param name="list">The list.</param>
        /// <param name="directory">The directory.</param>
        /// <param name="uniqueKey"></param>
        /// <returns></returns>
        Task<bool> IStorageService.StoreListAsync<TObject>(List<TObject> list, string directory, string uniqueKey)
        {
            return base.StoreListAsync(list, directory, uniqueKey);
        }

        /// <summary>
        /// Gets the batch asynchronous.
        /// </summary>
        /// <typeparam name="TObject">The type of the t object.</typeparam>
        /// <param name="directory">The directory.</param>
        /// <returns></returns>
        Task<List<TObject>> IStorageService.GetBatchAsync<TObject>(string directory)
        {
            return base.GetBatchAsync<TObject>(directory);
        }

        /// <summary>
        /// Stores the batch asynchronous.
        /// </summary>
        /// <typeparam name="TObject">The type of the t object.</typeparam>
        /// <param name="list">The list.</param>
        /// <param name="directory">The directory.</param>
        /// <param name="batchSize">Size of the batch.</param>
        /// <returns></returns>
        Task<bool> IStorageService.StoreBatchAsync<TObject>(List<TObject> list, string directory, int batchSize)
        {
            return base.StoreBatchAsync(list, directory, batchSize);
        }

        /// <summary>
        /// Gets the json object.
        /// </summary>
        /// <typeparam name="TObject">The type of the t object.</typeparam>
        /// <param name="directory">The directory.</param>
        /// <param name="uniqueKey">The unique key concerning the object.</param>
        /// <returns></returns>
        List<TObject> IStorageService.GetList<TObject>(string directory, string uniqueKey)
        {
            return base.GetList<TObject>(directory, uniqueKey);
        }

        /// <summary>
        /// Stores the json object asynchronous.
        /// </summary>
        /// <typeparam name="TObject">The type of the t object.</typeparam>
        /// <param name="value">The value.</param>
        /// <param name="directory">The directory where the object should be stored.</param>
        /// <param name="uniqueKey">The unique key concerning the object.</param>
        /// <param name="enableCaching">Activates the caching mechanism.</param>
        /// <returns></returns>
        Task<bool> IStorageService.StoreObjectAsync<TObject>(TObject value, string directory, string uniqueKey, bool enableCaching)
        {
            return base.StoreObjectAsync(value, directory, uniqueKey, enableCaching);
        }

        /// <summary>
        /// Gets the object.
        /// </summary>
        /// <typeparam name="TObject">The type of the object.</typeparam>
        /// <param name="directory">The directory.</param>
        /// <param name="uniqueKey">The unique key.</param>
        /// <param name="enableCaching">Activates the caching mechanism.</param>
        /// <returns></returns>
        TObject IStorageService.GetObject<TObject>(string directory, string uniqueKey, bool enableCaching)
        {
            return base.GetObject<TObject>(directory, uniqueKey, enableCaching);
        }

        /// <summary>
        /// Gets the object asynchronous.
        /// </summary>
        /// <typeparam name="TObject">The type of the t object.</typeparam>
        /// <param name="directory">The directory.</param>
        /// <param name="uniqueKey">The unique key concerning the object.</param>
        /// <param name="enableCaching">Activates the caching mechanism.</param>
        /// <returns></returns>
        Task<TObject> IStorageService.GetObjectAsync<TObject>(string directory, string uniqueKey, bool enableCaching)
        {
            return base.GetObjectAsync<TObject>(directory, uniqueKey, enableCaching);
        }

        /// <summary>
        /// Deletes the file asynchronous.
        /// </summary>
        /// <param name="directory">The directory.</param>
        /// <param name="uniqueKey">The unique key.</param>
        /// <param name="extension"></param>
        /// <returns></returns>
        Task<bool> IStorageService.DeleteFileAsync(string directory, string uniqueKey, string extension)
        {
            return base.DeleteFileAsync(directory, uniqueKey, extension);
        }

        /// <summary>
        /// Moves the file.
        /// </summary>
        /// <param name="uniqueKey">The unique key concerning the object (filename without extension).</param>
        /// <param name="extension">The file extension.</param>
        /// <param name="source">The source folder.</param>
        /// <param name="destination">The folder to move to.</param>
        /// <returns>
        /// A task returning a success state
        /// </returns>
        Task<bool> IStorageService.MoveFileAsync(string uniqueKey, string extension, string source, string destination)
        {
            return base.MoveFileAsync(uniqueKey, extension, source, destination);
        }

        /// <summary>
        /// Stores the file asynchronous.
        /// </summary>
        /// <param name="directory">The directory where the file will be stored.</param>
        /// <param name="uniqueKey">The unique key.</param>
        /// <param name="content">The content.</param>
        /// <param name="extension"></param>
        /// <returns></returns>
        Task<bool> IStorageService.StoreFileAsync(string directory, string uniqueKey, byte[] content, string extension)
        {
            return base.StoreFileAsync(directory, uniqueKey, content, extension);
        }

        /// <summary>
        /// Gets the path where the file should be stored, containing the file name also.
        /// </summary>
        /// <param name="directory">The directory source.</param>
        /// <param name="uniqueKey">The unique key.</param>
        /// <param name="extension">The file extension.</param>
        /// <returns>The path where the file is</returns>
        string IStorageService.GetFilePath(string directory, string uniqueKey, string extension)
        {
            return base.GetFilePath(directory, uniqueKey, extension);
        }

        /// <summary>
        /// Gets the file list from directory.
        /// </summary>
        /// <param name="directory">The directory.</param>
        /// <returns>A list of file names.</returns>
        IEnumerable<string> IStorageService.GetFileListFromDirectory(string directory)
        {
            return base.GetFileListFromDirectory(directory);
        }

        /// <summary>
        /// Gets Files from directory 
        /// </summary>
        /// <typeparam name="TObject">The object type in which the returned files should be deserialized.</typeparam>
        /// <param name="directory">the directory from which we need to read</param>
        /// <returns>The result will be a list of files</returns>
        Task<List<TObject>> IStorageService.GetFilesFromDirectoryAsync<TObject>(string directory)
        {
            return base.GetFilesFromDirectoryAsync<TObject>(directory);
        }

        /// <summary>
        /// Gets files information from directory asynchronous.
        /// </summary>
        /// <param name="directory">The directory.</param>
        /// <returns>The dictionary of files.</returns>
        Task<Dictionary<string, string>> IStorageService.GetFilesFromDirectoryAsync(string directory)
        {
            return base.GetFilesFromDirectoryAsync(directory);
        }

        /// <summary>
        /// Updates the cache.
        /// </summary>
        /// <param name="uniqueKey">The unique key.</param>
        /// <param name="value">The value.</param>
        void IStorageService.UpdateCache(string uniqueKey, object value)
        {
            base.UpdateCache(uniqueKey, value);
        }

        /// <summary>
        /// Gets from cache.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="uniqueKey">The unique key.</param>
        /// <returns></returns>
        T IStorageService.GetFromCache<T>(string uniqueKey)
        {
            return base.GetFromCache<T>(uniqueKey);
        }

        #region CONSTRUCTOR

        public StorageService()
        {
            _clientService = Mvx.IoCProvider.Resolve<IA4SClientService>();
            _restService = Mvx.IoCProvider.Resolve<IRestService>();
            // The _app folder must exist before Administrations is read, because that object is
            // stored there.
            CreateDirectory("_app");
            // Administrations must be loaded first: Current, Url and the folder that UserProfile
            // is read from all depend on it.
            Administrations = GetObject<Administrations>();
            UserProfile = GetObject<UserProfile>();

            // The REST and RPC connections are only configured when a current administration
            // exists; otherwise Url would be empty.
            if (!string.IsNullOrEmpty(Current?.Name))
            {
                _restService.Setup(Url, Current.Username, Current.Password, "App4Sales");
                RPCHandler.Instance.Setup(Url, Current.Username);
            }
        }

        #endregion CONSTRUCTOR

        /// <inheritdoc />
        public async Task<bool> StoreAdministrationAsync(Administration administration, bool isCurrent = false)
        {
            // A StorageId may be used by only one administration. Saving the same Id again is
            // allowed, but another Id with the same StorageId throws.
            if (Administrations.List.Any(x => x.StorageId == administration.StorageId && x.Id != administration.Id))
            {
                throw new NotUniqueException();
            }

            // An administration whose Id is already listed is not added again, and the listed
            // instance stays in place.
            if (Administrations.List.FirstOrDefault(x => x.Id == administration.Id) == null)
            {
                Administrations.List.Add(administration);
            }

            CreateAdministrationDirectories(administration.StorageId);

            // ChangeAdministrationAsync also saves the list, so only one of the two save paths
            // runs.
            if (isCurrent)
            {
                return await ChangeAdministrationAsync(administration.Id);
            }
            else
            {
                return await SaveAdministrationsObject();
            }
        }

        /// <inheritdoc />
        public async Task<bool> ChangeAdministrationAsync(Guid id)
        {
            foreach (var admin in Administrations.List)
            {
                // Only the matching Id ends up current and every other administration is cleared.
                // An unknown id leaves none marked current.
                admin.IsCurrent = admin.Id == id;
            }

            // The order matters: synchronization is refreshed first, then caches are rebuilt from
            // the new folder, then the list is saved.
            Mvx.IoCProvider.Resolve<ISynchronizationService>().Refresh();
            await RefreshCacheAsync();
            return await SaveAdministrationsObject();
        }

        public override bool ClearDirectory(string directory)
        {
            // The directory we want to clear can never be empty.
            if (string.IsNullOrEmpty(directory))
            {
                return false;
            }

            // The path is resolved relative to the current administration's folder, so only its
            // data is cleared.
            directory = GetFullDirectory(directory);
            return base.ClearDirectory(directory);
        }

        /// <inheritdoc />
        public async Task<bool> DeleteAdministrationAsync(Guid id)
        {
            var administration = Administrations.List.FirstOrDefault(x => x.Id == id);
            // When the id is not found, Remove gets null and returns false, so nothing is deleted
            // or saved.
            var deleted = Administrations.List.Remove(administration);
            if (deleted)
            {
                // Removes the administration's whole storage folder, including orders and images.
                base.DeleteDirectory(administration.StorageId);
                // Stored directly instead of through SaveAdministrationsObject, so the list is not
                // re-sorted and the connections are not reconfigured.
                await StoreObjectAsync(Administrations);
                RaisePropertyChanged(() => Administrations);
            }

            return deleted;
        }

        /// <inheritdoc />
        public async Task RefreshCacheAsync()
        {
            // Any exception ends the refresh early and never reaches the caller.
            try
            {
                // The cache is cleared first so that every later load reads from the new
                // administration's folder instead of returning old entries.
                Cache.Clear();
                CreateAdministrationDirectories(Current.StorageId);

                Mvx.IoCProvider.Resolve<IOrderService>().Orders = null;
                Mvx.IoCProvider.Resolve<ISettingsService>().ResetSettings();

                // These assignments overwrite the lazily cached paths that still point to the
                // previous administration's images.
                LogoUrl = GetImageUrl(Folder.Images, "Logo");
                FooterUrl = GetImageUrl(Folder.Images, "Footer");
                AdditionalImageUrl = GetImageUrl(Folder.Images, "AdditionalImage");
                NoImageAvailableUrl = GetImageUrl(Folder.Images, "NoImageAvailable");

                UserProfile = await GetObjectAsync<UserProfile>();

                // Remove the Viewmodels from the Cache to re-generate a update list.
                Mvx.IoCProvider.Resolve<IStorageService>().RemoveFromCache("ItemsViewModels");

                // The three loads run concurrently. If any of them fails, WaitAll throws and the
                // menu reset below is skipped.
                var waitForTasks = new List<Task>
                                       {
                                           Mvx.IoCProvider.Resolve<IItemService>().LoadItemsViewModels(),
                                           Mvx.IoCProvider.Resolve<ICustomerService>().LoadCustomersAsync(),
                                           GetObjectAsync<AppTranslations>(enableCaching: true)
                                       };

                // WaitAll blocks, so it runs on a pool thread to keep the calling thread free.
                await Task.Run(() => { Task.WaitAll(waitForTasks.ToArray()); });

                // Resetting the viewModels because some data might have changed
                var currentViewModel = Mvx.IoCProvider.Resolve<ICurrentViewModel>().CurrentViewModel;
                // Only the view model currently shown has its menu rebuilt; the new data reaches
                // it this way.
                if (currentViewModel != null)
                {
                    currentViewModel.Menu = null;
                    currentViewModel.LoadMenu();
                }

                NewCustomerFieldViewModel.ResetSources();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Removes from cache.
        /// </summary>
        /// <param name="uniqueKey">The unique key.</param>
        /// <returns></returns>
        public bool RemoveFromCache(string uniqueKey)
        {
            return Cache.Remove(uniqueKey);
        }

        /// <inheritdoc />
        public string GetImageUrl(string directory, string uniqueKey)
        {
            // An empty key gives an empty string rather than a path.
            if (string.IsNullOrWhiteSpace(uniqueKey))
            {
                return string.Empty;
            }

            // Images are always looked up with the .jpg extension.
            return base.GetFilePath(directory, uniqueKey, ".jpg");
        }

        /// <inheritdoc />
        public void CreateAdministrationDirectories(string storageId)
        {
            // Without a StorageId nothing is created.
            if (string.IsNullOrWhiteSpace(storageId))
            {
                return;
            }

            foreach (var dir in Folder.RootDirectories)
            {
                base.CreateDirectory(Path.Combine(storageId, dir));
            }

            // One folder per OrderStatus name, for example Path.Combine(storageId, Folder.Orders,
            // statusName).
            foreach (var dir in Enum.GetNames(typeof(OrderStatus)))
            {
                base.CreateDirectory(Path.Combine(storageId, Folder.Orders, dir));
            }
        }

        protected override string GetFullPath(string directory, string uniqueKey, string extension = ".json")
        {
            // Administrations and AppLanguage live in the shared _app folder, so they can be read
            // before any administration is current and are kept when switching.
            if (uniqueKey == nameof(Administrations) || uniqueKey == nameof(AppLanguage))
            {
                return "_app/" + uniqueKey + extension;
            }

            // Every other key goes under the current administration's folder. With no current
            // StorageId the directory is empty and only the file name remains.
            directory = GetFullDirectory(directory);

            // Composing the target path from the administrations directory.
            return Path.Combine(directory, uniqueKey + extension);
        }

        /// <summary>
        /// Gets the full directory from the current administration name folder.
        /// </summary>
        /// <param name="directory">The directory.</param>
        /// <returns></returns>
        protected override string GetFullDirectory(string directory = null)
        {
            if (string.IsNullOrEmpty(Current?.StorageId))
            {
                return string.Empty;
            }

            // A null or empty directory gives the administration's root folder.
            return string.IsNullOrEmpty(directory) ? Current?.StorageId : Path.Combine(Current?.StorageId, directory);
        }

        /// <inheritdoc />
        public async Task<bool> SaveAdministrationsObject()
        {
            // The connections are reconfigured with the current credentials, if there is a
            // current administration, before saving.
            if (Current != null)
            {
                _restService.Setup(Url, Current.Username, Current.Password, "App4Sales");
                RPCHandler.Instance.Setup(Url, Current.Username);
            }

            // The current administration comes first, then the rest by name. The list is replaced
            // by a new collection, so handlers attached to the old instance no longer see changes.
            var administrations = Administrations.List.OrderByDescending(x => x.IsCurrent).ThenBy(x => x.Name);
            Administrations.List = new ObservableCollection<Administration>(administrations);
            return await StoreObjectAsync(Administrations);
        }

        public List<Language> GetLanguages()
        {
            // The result is kept only when it holds entries. A null or empty result is loaded
            // again on the next call.
            if (_loadedLanguages?.Count > 0)
            {
                return _loadedLanguages;
            }

            // Load language data from languages.json.
            var jsonLanguages = Mvx.IoCProvider.Resolve<IMvxResourceLoader>().GetTextResource("languages.json");
            if (!string.IsNullOrWhiteSpace(jsonLanguages))
            {
                _loadedLanguages = (JsonConvert.DeserializeObject<JsonLanguages>(jsonLanguages))?.Languages;
            }

            return _loadedLanguages;
        }

        public List<Country> GetCountries()
        {
            if (_loadedCountries?.Count > 0)
            {
                return _loadedCountries;
            }

            // Load country data from countries.json.
            var jsonCountries = Mvx.IoCProvider.Resolve<IMvxResourceLoader>().GetTextResource("countries.json");
            if (!string.IsNullOrWhiteSpace(jsonCountries))
            {
                // Countries are sorted by IsoCode.
                _loadedCountries = JsonConvert.DeserializeObject<JsonCountries>(jsonCountries)?.Countries.OrderBy(x => x.IsoCode).ToList();
            }
            return _loadedCountries;
        }
    }
}
