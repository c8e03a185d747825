/*
 * Pairs a SortOption with the runtime Type it applies to.
 */
using System;

namespace Ixrono.App4Sales.Client.Models
{
    public class TypeSortOption
    {
        public SortOption SortOption { get; set; }
        public Type SortingType { get; set; }
    }
}
