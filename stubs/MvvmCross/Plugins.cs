// Stand-in for MvvmCross 6 (not served here): plugin manager, file store, resource loader, JSON localization,
// language binder, value converters and visibility.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using MvvmCross.Base;
using MvvmCross.Converters;
using MvvmCross.Localization;
using MvvmCross.Plugin.JsonLocalization;
using MvvmCross.UI;

namespace MvvmCross.Plugin
{
    /// <summary>
    /// These plugin, file, resource, localization and converter types do plain work: files live
    /// under a base folder, texts are looked up by a "namespace|type|name" key, and converters fall
    /// back to default values.
    /// </summary>
    public interface IMvxPluginManager
    {
    }

    /// <summary>
    /// Loads no plugins, unlike the MvvmCross plugin manager.
    /// </summary>
    public class MvxPluginManager : IMvxPluginManager
    {
    }
}

namespace MvvmCross.Plugin.File
{
    /// <summary>Files of the app, by paths relative to the store's own folder.</summary>
    public interface IMvxFileStore
    {
        string NativePath(string path);
        bool Exists(string path);
        bool FolderExists(string folderPath);
        void EnsureFolderExists(string folderPath);
        IEnumerable<string> GetFilesIn(string folderPath);
        IEnumerable<string> GetFoldersIn(string folderPath);
        bool TryReadTextFile(string path, out string contents);
        bool TryReadBinaryFile(string path, out byte[] contents);
        void WriteFile(string path, string contents);
        void WriteFile(string path, IEnumerable<byte> contents);
        void DeleteFile(string path);
        void DeleteFolder(string folderPath, bool recursive);
    }

    /// <summary>Plain files under a base folder.</summary>
    public class MvxIoFileStoreBase : IMvxFileStore
    {
        public MvxIoFileStoreBase(string basePath)
        {
            BasePath = basePath;
        }

        public string BasePath { get; }

        public string NativePath(string path) => Path.Combine(BasePath, path);
        public bool Exists(string path) => System.IO.File.Exists(NativePath(path));
        public bool FolderExists(string folderPath) => Directory.Exists(NativePath(folderPath));
        public void EnsureFolderExists(string folderPath) => Directory.CreateDirectory(NativePath(folderPath));

        public IEnumerable<string> GetFilesIn(string folderPath) =>
            FolderExists(folderPath) ? Directory.GetFiles(NativePath(folderPath)) : Enumerable.Empty<string>();

        public IEnumerable<string> GetFoldersIn(string folderPath) =>
            FolderExists(folderPath) ? Directory.GetDirectories(NativePath(folderPath)) : Enumerable.Empty<string>();

        public bool TryReadTextFile(string path, out string contents)
        {
            contents = Exists(path) ? System.IO.File.ReadAllText(NativePath(path)) : null;
            return contents != null;
        }

        public bool TryReadBinaryFile(string path, out byte[] contents)
        {
            contents = Exists(path) ? System.IO.File.ReadAllBytes(NativePath(path)) : null;
            return contents != null;
        }

        public void WriteFile(string path, string contents)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(NativePath(path)));
            System.IO.File.WriteAllText(NativePath(path), contents);
        }

        public void WriteFile(string path, IEnumerable<byte> contents)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(NativePath(path)));
            System.IO.File.WriteAllBytes(NativePath(path), contents.ToArray());
        }

        public void DeleteFile(string path) => System.IO.File.Delete(NativePath(path));

        public void DeleteFolder(string folderPath, bool recursive)
        {
            if (FolderExists(folderPath))
                Directory.Delete(NativePath(folderPath), recursive);
        }
    }
}

namespace MvvmCross.Plugin.ResourceLoader
{
    /// <summary>Reads the app's bundled text resources; the platform says where they are.</summary>
    public abstract class MvxResourceLoader : IMvxResourceLoader
    {
        public abstract void GetResourceStream(string resourcePath, Action<Stream> streamAction);

        public virtual string GetTextResource(string resourcePath)
        {
            string text = null;
            GetResourceStream(resourcePath, stream =>
            {
                using (var reader = new StreamReader(stream))
                    text = reader.ReadToEnd();
            });
            return text;
        }
    }
}

namespace MvvmCross.Localization
{
    public interface IMvxTextProvider
    {
        string GetText(string namespaceKey, string typeKey, string name);
        string GetText(string namespaceKey, string typeKey, string name, params object[] formatArgs);
        bool TryGetText(out string textValue, string namespaceKey, string typeKey, string name);
    }

    public interface IMvxLanguageBinder
    {
        string GetText(string entryKey);
        string GetText(string entryKey, params object[] args);
    }

    /// <summary>Binds a language binder to the text of the key given as the converter parameter.</summary>
    public class MvxLanguageConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            (value as IMvxLanguageBinder)?.GetText(parameter as string);
    }
}

namespace MvvmCross.Plugin.JsonLocalization
{
    public interface IMvxTextProviderBuilder
    {
        IMvxTextProvider TextProvider { get; }
        void LoadResources(string whichLocalizationFolder);
    }

    /// <summary>Texts by "namespace|type|name", loaded from JSON objects of name/text pairs.</summary>
    public class MvxJsonDictionaryTextProvider : IMvxTextProvider
    {
        private readonly Dictionary<string, string> _entries = new Dictionary<string, string>();

        public void Clear() => _entries.Clear();

        public void LoadJsonFromText(string namespaceKey, string typeKey, string rawJson)
        {
            foreach (var entry in JsonSerializer.Deserialize<Dictionary<string, string>>(rawJson))
                _entries[MakeLookupKey(namespaceKey, typeKey, entry.Key)] = entry.Value;
        }

        public void LoadJsonFromResource(string namespaceKey, string typeKey, string resourcePath)
        {
            var json = Mvx.IoCProvider.Resolve<IMvxResourceLoader>().GetTextResource(resourcePath);
            if (!string.IsNullOrEmpty(json))
                LoadJsonFromText(namespaceKey, typeKey, json);
        }

        public string GetText(string namespaceKey, string typeKey, string name) =>
            TryGetText(out var text, namespaceKey, typeKey, name) ? text : throw new KeyNotFoundException(MakeLookupKey(namespaceKey, typeKey, name));

        public string GetText(string namespaceKey, string typeKey, string name, params object[] formatArgs) =>
            string.Format(GetText(namespaceKey, typeKey, name), formatArgs);

        public bool TryGetText(out string textValue, string namespaceKey, string typeKey, string name) =>
            _entries.TryGetValue(MakeLookupKey(namespaceKey, typeKey, name), out textValue);

        private static string MakeLookupKey(string namespaceKey, string typeKey, string name) => $"{namespaceKey}|{typeKey}|{name}";
    }

    /// <summary>Loads each of ResourceFiles (type key -> file name) from {root}/{folder}/{file}.json.</summary>
    public abstract class MvxTextProviderBuilder : IMvxTextProviderBuilder
    {
        private readonly string _generalNamespaceKey;
        private readonly string _rootFolderForResources;
        private readonly MvxJsonDictionaryTextProvider _textProvider = new MvxJsonDictionaryTextProvider();

        protected MvxTextProviderBuilder(string generalNamespaceKey, string rootFolderForResources)
        {
            _generalNamespaceKey = generalNamespaceKey;
            _rootFolderForResources = rootFolderForResources;
        }

        protected abstract IDictionary<string, string> ResourceFiles { get; }

        public IMvxTextProvider TextProvider => _textProvider;

        public virtual void LoadResources(string whichLocalizationFolder)
        {
            _textProvider.Clear();
            foreach (var file in ResourceFiles)
                _textProvider.LoadJsonFromResource(_generalNamespaceKey, file.Key, GetResourceFilePath(whichLocalizationFolder, file.Value));
        }

        protected virtual string GetResourceFilePath(string whichLocalizationFolder, string whichFile) =>
            string.IsNullOrEmpty(whichLocalizationFolder)
                ? $"{_rootFolderForResources}/{whichFile}.json"
                : $"{_rootFolderForResources}/{whichLocalizationFolder}/{whichFile}.json";
    }
}

namespace MvvmCross.Converters
{
    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class MvxValueConverter : IMvxValueConverter
    {
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value;
        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value;
    }

    public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
    {
        /// <summary>
        /// A value that is not TFrom is passed on as default, unlike MvvmCross, which returns its
        /// unset value when the cast fails.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            Convert(value is TFrom from ? from : default, targetType, parameter, culture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            ConvertBack(value is TTo to ? to : default, targetType, parameter, culture);

        /// <summary>
        /// Both return default here, whereas in MvvmCross the methods that are not overridden throw
        /// NotImplementedException.
        /// </summary>
        protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture) => default;
        protected virtual TFrom ConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture) => default;
    }
}

namespace MvvmCross.UI
{
    public enum MvxVisibility
    {
        Visible,
        Hidden,
        Collapsed
    }
}

namespace MvvmCross.Plugin.Visibility
{
    public abstract class MvxBaseVisibilityValueConverter : MvxValueConverter
    {
        /// <summary>
        /// The MvxVisibility value is returned as it is, unlike MvvmCross, which turns it into the
        /// platform's native visibility.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            Convert(value, parameter, culture);

        protected abstract MvxVisibility Convert(object value, object parameter, CultureInfo culture);
    }

    public abstract class MvxBaseVisibilityValueConverter<T> : MvxBaseVisibilityValueConverter
    {
        protected override MvxVisibility Convert(object value, object parameter, CultureInfo culture) =>
            Convert(value is T typed ? typed : default, parameter, culture);

        protected abstract MvxVisibility Convert(T value, object parameter, CultureInfo culture);
    }

    /// <summary>Visible for a true, non-zero or non-empty value; the parameter "inverse" turns it round.</summary>
    public class MvxVisibilityValueConverter : MvxBaseVisibilityValueConverter
    {
        protected override MvxVisibility Convert(object value, object parameter, CultureInfo culture)
        {
            var visible = value switch
            {
                null => false,
                bool b => b,
                int i => i != 0,
                string s => !string.IsNullOrWhiteSpace(s),
                System.Collections.ICollection c => c.Count > 0,
                _ => true
            };
            if ("inverse".Equals(parameter as string, StringComparison.OrdinalIgnoreCase))
                visible = !visible;
            return visible ? MvxVisibility.Visible : MvxVisibility.Collapsed;
        }
    }

    public class MvxInvertedVisibilityValueConverter : MvxVisibilityValueConverter
    {
        protected override MvxVisibility Convert(object value, object parameter, CultureInfo culture) =>
            base.Convert(value, parameter, culture) == MvxVisibility.Visible ? MvxVisibility.Collapsed : MvxVisibility.Visible;
    }
}
