/*
 * Sets a dictionary entry whether or not the key exists, so a repeated key replaces the value
 * instead of throwing as Add does.
 */
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Core.Extensions
{
	public static class DictionaryExtensions
	{
		public static void AddOrUpdate<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value)
		{
			if (dictionary.ContainsKey(key))
				dictionary[key] = value;
			else
				dictionary.Add(key, value);
		}
	}
}
