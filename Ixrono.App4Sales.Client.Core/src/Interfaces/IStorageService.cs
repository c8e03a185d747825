/*
 * Declares the storage contract: typed lists and objects read and written by directory and unique
 * key, batches, raw files and directories, a cache addressed by unique key, image and asset URLs,
 * and the current administration with its directories.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Interfaces;

namespace Ixrono.App4Sales.Client.Core.Interfaces
{
	public interface IStorageService
	{
		string GetImageUrl(string directory, string uniqueKey);
		Task<List<TObject>> GetListAsync<TObject>(string directory = null);
		Task<bool> StoreListAsync<TObject>(List<TObject> list, string directory = null, string uniqueKey = null);
		Task<List<TObject>> GetBatchAsync<TObject>(string directory);
		/// <summary>
		/// Each element must implement IBatchIndex; the batch size is passed only when storing,
		/// because GetBatchAsync takes just the directory.
		/// </summary>
		Task<bool> StoreBatchAsync<TObject>(List<TObject> list, string directory, int batchSize) where TObject : IBatchIndex;
		List<TObject> GetList<TObject>(string directory = null, string uniqueKey = null);
		/// <summary>
		/// enableCaching is off unless requested; unlike the getters below, storing does not
		/// require a parameterless constructor.
		/// </summary>
		Task<bool> StoreObjectAsync<TObject>(TObject value, string directory = null, string uniqueKey = null, bool enableCaching = false) where TObject : class;
		TObject GetObject<TObject>(string directory = null, string uniqueKey = null, bool enableCaching = false) where TObject : class, new();
		Task<TObject> GetObjectAsync<TObject>(string directory = null, string uniqueKey = null, bool enableCaching = false) where TObject : class, new();
		/// <summary>
		/// Only DeleteFileAsync defaults the extension, to .json; moving, storing and path lookup
		/// need it passed explicitly.
		/// </summary>
		Task<bool> DeleteFileAsync(string directory, string uniqueKey, string extension = ".json");
		Task<bool> MoveFileAsync(string uniqueKey, string extension, string source, string destination);
		Task<bool> StoreFileAsync(string directory, string uniqueKey, byte[] content, string extension);
		string GetFilePath(string directory, string uniqueKey, string extension);
		bool ClearDirectory(string directory);
		IEnumerable<string> GetFileListFromDirectory(string directory);
		/// <summary>
		/// Two overloads: this one yields typed objects, the other a string-to-string dictionary.
		/// </summary>
		Task<List<TObject>> GetFilesFromDirectoryAsync<TObject>(string directory) where TObject : class, new();
		Task<Dictionary<string, string>> GetFilesFromDirectoryAsync(string directory);
		Task<bool> SaveAdministrationsObject();

		bool IsCacheEmpty { get; }
		Task RefreshCacheAsync();
		void UpdateCache(string uniqueKey, object value);
		T GetFromCache<T>(string uniqueKey);
		bool RemoveFromCache(string uniqueKey);

		string Url { get; }
		string LogoUrl { get; }
		string AdditionalImageUrl { get; }
		string NoImageAvailableUrl { get; }
		string FooterUrl { get; }

		UserProfile UserProfile { get; set; }
		Administration Current { get; }
		Administrations Administrations { get; }
		/// <summary>
		/// isCurrent defaults to false; administrations are then switched and deleted by Guid id.
		/// </summary>
		Task<bool> StoreAdministrationAsync(Administration administration, bool isCurrent = false);
		Task<bool> ChangeAdministrationAsync(Guid id);
		Task<bool> DeleteAdministrationAsync(Guid id);
		void CreateAdministrationDirectories(string storageId);

		List<Language> GetLanguages();
		List<Country> GetCountries();
	}
}
