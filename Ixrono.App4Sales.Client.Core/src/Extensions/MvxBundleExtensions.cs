/*
 * Stores a navigation parameter in an MvvmCross bundle as JSON and restores it. The settings
 * record object references by id, so shared or cyclic object graphs survive the round trip. Blank
 * input, missing entries and failures yield null or default instead of throwing.
 */
using Newtonsoft.Json;
using MvvmCross.ViewModels;

namespace Ixrono.App4Sales.Client.Core.Extensions
{
    public static class MvxBundleExtensions
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            PreserveReferencesHandling = PreserveReferencesHandling.Objects
        };

        private static T DeserializeObject<T>(this string json)
        {
            if (string.IsNullOrWhiteSpace(json))
                return default;

            try
            {
                return JsonConvert.DeserializeObject<T>(json, Settings);
            }
            catch
            {
                return default(T);
            }
        }

        private static string SerializeObject(this object obj)
        {
            try
            {
                return JsonConvert.SerializeObject(obj, Settings);
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// The key is the literal "TViewModel" and not the type's name, so every view model reads
        /// and writes the same entry.
        /// </summary>
        public static TParameter ReloadState<TViewModel, TParameter>(this IMvxBundle bundle) where TViewModel : IMvxViewModel
        {

            if (bundle.Data == null || !bundle.Data.ContainsKey("TViewModel"))
                return default;

            return DeserializeObject<TParameter>(bundle.Data["TViewModel"]);
        }


        public static void SaveState<TViewModel>(this IMvxBundle bundle, object parameter) where TViewModel : IMvxViewModel
        {
            bundle.Data["TViewModel"] = SerializeObject(parameter);
        }
    }
}
