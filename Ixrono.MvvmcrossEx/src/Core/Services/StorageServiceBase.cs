using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Ixrono.MvvmcrossEx.Interfaces;
using Ixrono.MvvmcrossEx.Models;
using MvvmCross;
using MvvmCross.Plugin.File;
using Newtonsoft.Json;

namespace Ixrono.MvvmcrossEx.Core.Services
{
    /// <summary>
    /// Objects and lists as JSON files, and binary files, through the app's IMvxFileStore. A file is
    /// {GetFullDirectory(directory)}/{uniqueKey}{extension}; without a key an object is named after
    /// its type (a list after its element type). Batches are files 0.json, 1.json... holding the
    /// objects whose Index / batch size is that number. An object or list that has no file is a new, empty one. Objects read or written with caching, and
    /// batch lists read, stay in Cache by their key.
    /// </summary>
    public abstract class StorageServiceBase : NotifyPropertyChanged
    {
        private IMvxFileStore FileStore => Mvx.IoCProvider.Resolve<IMvxFileStore>();

        protected Dictionary<string, object> Cache { get; } = new Dictionary<string, object>();

        public abstract bool IsCacheEmpty { get; }

        protected virtual string GetFullDirectory(string directory = null)
        {
            return directory ?? string.Empty;
        }

        protected virtual string GetFullPath(string directory, string uniqueKey, string extension = ".json")
        {
            return Path.Combine(GetFullDirectory(directory), uniqueKey + extension);
        }

        private static string KeyOf<TObject>(string uniqueKey)
        {
            return uniqueKey ?? typeof(TObject).Name;
        }

        /// <summary>Stored objects are read back as they were written: a list or object a getter already holds is replaced, not filled.</summary>
        private static readonly JsonSerializerSettings ReadSettings = new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace };

        private TObject Read<TObject>(string path)
        {
            return FileStore.TryReadTextFile(path, out var json) ? JsonConvert.DeserializeObject<TObject>(json, ReadSettings) : default;
        }

        private void Write(string path, object value)
        {
            FileStore.WriteFile(path, JsonConvert.SerializeObject(value));
        }

        /// <summary>
        /// Loads run in parallel, so the cache is written under a lock.
        /// </summary>
        public void UpdateCache(string uniqueKey, object value)
        {
            lock (Cache)
            {
                Cache[uniqueKey] = value;
            }
        }

        public T GetFromCache<T>(string uniqueKey)
        {
            lock (Cache)
            {
                return Cache.TryGetValue(uniqueKey, out var value) && value is T typed ? typed : default;
            }
        }

        public TObject GetObject<TObject>(string directory = null, string uniqueKey = null, bool enableCaching = false) where TObject : class, new()
        {
            var key = KeyOf<TObject>(uniqueKey);
            var cached = enableCaching ? GetFromCache<TObject>(key) : null;
            if (cached != null)
            {
                return cached;
            }

            var result = Read<TObject>(GetFullPath(directory, key)) ?? new TObject();
            if (enableCaching)
            {
                UpdateCache(key, result);
            }

            return result;
        }

        public Task<TObject> GetObjectAsync<TObject>(string directory = null, string uniqueKey = null, bool enableCaching = false) where TObject : class, new()
        {
            return Task.Run(() => GetObject<TObject>(directory, uniqueKey, enableCaching));
        }

        public Task<bool> StoreObjectAsync<TObject>(TObject value, string directory = null, string uniqueKey = null, bool enableCaching = false) where TObject : class
        {
            var key = KeyOf<TObject>(uniqueKey);
            if (enableCaching)
            {
                UpdateCache(key, value);
            }

            return Task.Run(() =>
            {
                Write(GetFullPath(directory, key), value);
                return true;
            });
        }

        public List<TObject> GetList<TObject>(string directory = null, string uniqueKey = null)
        {
            return Read<List<TObject>>(GetFullPath(directory, KeyOf<TObject>(uniqueKey))) ?? new List<TObject>();
        }

        public Task<List<TObject>> GetListAsync<TObject>(string directory = null)
        {
            return Task.Run(() => GetList<TObject>(directory));
        }

        public Task<bool> StoreListAsync<TObject>(List<TObject> list, string directory = null, string uniqueKey = null)
        {
            return Task.Run(() =>
            {
                Write(GetFullPath(directory, KeyOf<TObject>(uniqueKey)), list);
                return true;
            });
        }

        public Task<bool> StoreBatchAsync<TObject>(List<TObject> list, string directory, int batchSize) where TObject : IBatchIndex
        {
            return Task.Run(() =>
            {
                foreach (var batch in list.GroupBy(x => x.Index / batchSize))
                {
                    Write(GetFullPath(directory, batch.Key.ToString()), batch.ToList());
                }

                return true;
            });
        }

        /// <summary>
        /// All batches of a directory as one list, read once and then kept in Cache by the element
        /// type's name (the key under which the services put a list they store).
        /// </summary>
        public Task<List<TObject>> GetBatchAsync<TObject>(string directory)
        {
            return Task.Run(() =>
            {
                var key = KeyOf<TObject>(null);
                var result = GetFromCache<List<TObject>>(key);
                if (result != null)
                {
                    return result;
                }

                result = new List<TObject>();
                for (var batch = 0; FileStore.Exists(GetFullPath(directory, batch.ToString())); batch++)
                {
                    result.AddRange(Read<List<TObject>>(GetFullPath(directory, batch.ToString())) ?? new List<TObject>());
                }

                UpdateCache(key, result);
                return result;
            });
        }

        public Task<bool> StoreFileAsync(string directory, string uniqueKey, byte[] content, string extension)
        {
            return Task.Run(() =>
            {
                FileStore.WriteFile(GetFullPath(directory, uniqueKey, extension), content);
                return true;
            });
        }

        public Task<bool> DeleteFileAsync(string directory, string uniqueKey, string extension)
        {
            return Task.Run(() =>
            {
                var path = GetFullPath(directory, uniqueKey, extension);
                if (!FileStore.Exists(path))
                {
                    return false;
                }

                FileStore.DeleteFile(path);
                return true;
            });
        }

        public Task<bool> MoveFileAsync(string uniqueKey, string extension, string source, string destination)
        {
            return Task.Run(() =>
            {
                var from = GetFullPath(source, uniqueKey, extension);
                if (!FileStore.TryReadBinaryFile(from, out var content))
                {
                    return false;
                }

                FileStore.WriteFile(GetFullPath(destination, uniqueKey, extension), content);
                FileStore.DeleteFile(from);
                return true;
            });
        }

        /// <summary>
        /// The device path of a file, or an empty string when there is no such file.
        /// </summary>
        public string GetFilePath(string directory, string uniqueKey, string extension)
        {
            var path = GetFullPath(directory, uniqueKey, extension);
            return FileStore.Exists(path) ? FileStore.NativePath(path) : string.Empty;
        }

        /// <summary>
        /// The names of the files in a directory, without their folder.
        /// </summary>
        public IEnumerable<string> GetFileListFromDirectory(string directory)
        {
            return FileStore.GetFilesIn(GetFullDirectory(directory)).Select(Path.GetFileName);
        }

        /// <summary>
        /// The text of each file in a directory by its full path on the device.
        /// </summary>
        public Task<Dictionary<string, string>> GetFilesFromDirectoryAsync(string directory)
        {
            return Task.Run(() => FileStore.GetFilesIn(GetFullDirectory(directory)).ToDictionary(
                path => path,
                path => FileStore.TryReadTextFile(path, out var text) ? text : null));
        }

        public async Task<List<TObject>> GetFilesFromDirectoryAsync<TObject>(string directory) where TObject : class, new()
        {
            var files = await GetFilesFromDirectoryAsync(directory);
            return files.Values.Select(json => JsonConvert.DeserializeObject<TObject>(json, ReadSettings)).Where(x => x != null).ToList();
        }

        public void CreateDirectory(string directory)
        {
            FileStore.EnsureFolderExists(directory);
        }

        public void DeleteDirectory(string directory)
        {
            FileStore.DeleteFolder(directory, true);
        }

        /// <summary>
        /// Deletes the files and folders in a directory and keeps the directory.
        /// </summary>
        public virtual bool ClearDirectory(string directory)
        {
            if (!FileStore.FolderExists(directory))
            {
                return false;
            }

            foreach (var file in FileStore.GetFilesIn(directory))
            {
                FileStore.DeleteFile(Path.Combine(directory, Path.GetFileName(file)));
            }

            foreach (var folder in FileStore.GetFoldersIn(directory))
            {
                FileStore.DeleteFolder(Path.Combine(directory, Path.GetFileName(folder)), true);
            }

            return true;
        }
    }
}
