/*
 * A process-wide map from string keys to objects, safe to use from several threads. Values stay
 * until they are removed, either explicitly or by retrieving them with remove set.
 */
using System;
using System.Collections.Concurrent;

namespace Ixrono.MvvmcrossEx.Core.Utils
{
    /// <summary>
    /// Objects handed between screens by a key, kept in memory.
    /// </summary>
    public static class MemoryCache
    {
        private static readonly ConcurrentDictionary<string, object> Items = new ConcurrentDictionary<string, object>();

        public static Guid Add(object value)
        {
            // A new Guid per call gives a key that no other entry already uses; callers store it
            // and pass its string form back.
            var key = Guid.NewGuid();
            Add(key.ToString(), value);
            return key;
        }

        public static void Add(string key, object value)
        {
            // An existing key is overwritten without warning.
            Items[key] = value;
        }

        public static T Retrieve<T>(string key, bool remove = false)
        {
            object value;
            // With remove set, the entry is taken out even when its type then fails the check
            // below, so that value is lost.
            var found = remove ? Items.TryRemove(key, out value) : Items.TryGetValue(key, out value);
            // A missing key and a value of another type both give default(T), which cannot be told
            // apart from a stored null or zero.
            return found && value is T typed ? typed : default;
        }

        public static bool Remove(string key)
        {
            return Items.TryRemove(key, out _);
        }
    }
}
