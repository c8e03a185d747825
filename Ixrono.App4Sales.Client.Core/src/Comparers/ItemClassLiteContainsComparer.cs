/*
 * Treats two ItemClassLite objects as equal when they share an ItemClass and either both Value
 * collections are null or they have at least one element in common. One lazily created instance is
 * exposed through Instance. GetHashCode hashes only ItemClass, so hash-based LINQ operators group
 * candidates by class and then leave the overlap check to Equals.
 */
using Ixrono.App4Sales.Client.Models;
using System.Collections.Generic;
using System.Linq;

namespace Ixrono.App4Sales.Client.Core.Comparers
{
    public class ItemClassLiteContainsComparer : IEqualityComparer<ItemClassLite>
    {
        /// <summary>
        /// Created on the first read of Instance and reused on every later read.
        /// </summary>
        private static ItemClassLiteContainsComparer _instance;

        public static ItemClassLiteContainsComparer Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ItemClassLiteContainsComparer();
                }
                return _instance;
            }
        }
        public bool Equals(ItemClassLite x, ItemClassLite y)
        {
            if (x == null && y == null)
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            if (x.ItemClass != y.ItemClass)
            {
                return false;
            }

            if (x.Value == null && y.Value == null)
            {
                return true;
            }

            if (x.Value == null || y.Value == null)
            {
                return false;
            }

            // True as soon as any element of x.Value also appears in y.Value by ==, so [1,2] and
            // [2,3] match, while two empty lists do not match because Any over an empty sequence
            // is false.
            return x.Value.Any(e => y.Value.Any(g => g == e));
        }

        public int GetHashCode(ItemClassLite obj)
        {
            // Equal items may hold different Value lists that overlap, so only the ItemClass is
            // hashed; Equals separates the rest.
            if (obj == null)
            {
                return 0;
            }

            return obj.ItemClass.GetHashCode();
        }
    }
}
