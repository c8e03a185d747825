/*
 * JSON helpers that swallow failures. ToJson gives null for null input or a failed serialization.
 * Clone makes a deep copy through a serialize-deserialize round trip with default settings and
 * returns null when either step throws.
 */
using Newtonsoft.Json;

namespace Ixrono.App4Sales.Client.Core.Extensions
{
    public static class ObjectExtensions
    {
        public static string ToJson(this object obj)
        {
            try
            {
                if (obj != null)
                {
                    return JsonConvert.SerializeObject(obj);
                }
            }
            catch { }

            return null;
        }

        public static TObject Clone<TObject>(this TObject obj)
            where TObject : class, new()
        {
            try
            {
                string json = JsonConvert.SerializeObject(obj);
                return JsonConvert.DeserializeObject<TObject>(json);
            }
            catch
            {
            }

            return null;
        }
    }
}
