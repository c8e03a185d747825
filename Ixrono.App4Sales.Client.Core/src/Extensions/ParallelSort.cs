/*
 * Sorts an array in place with quicksort, comparing through the given comparer. Each range is
 * split around a pivot, and large ranges sort both halves at the same time with Parallel.Invoke.
 * The halves cover disjoint slices, so the two tasks never write the same element. Small ranges
 * use the sequential version. SortWrapper pairs a key with items so wrappers can be ordered by
 * key.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixrono.App4Sales.Client.Core.Extensions
{
    public class ParallelSort
    {
        public static void QuickSortParallel<T>(T[] arr, Comparer<T> comparer)
        {
            QuickSortParallel(arr, 0, arr.Length - 1, comparer);
        }

        private static void QuickSortSequential<T>(T[] arr, int left, int right, Comparer<T> comparer)
        {
            if (right > left)
            {
                int pivot = Partition(arr, left, right, comparer);
                QuickSortSequential(arr, left, pivot - 1, comparer);
                QuickSortSequential(arr, pivot + 1, right, comparer);
            }
        }

        private static void QuickSortParallel<T>(T[] arr, int left, int right, Comparer<T> comparer)
        {
            if (right > left)
            {
                // Ranges whose right - left is under 2048 are sorted sequentially instead of being
                // split across tasks.
                if (right - left < 2048)
                {
                    QuickSortSequential(arr, left, right, comparer);
                    return;
                }
                int pivot = Partition(arr, left, right, comparer);
                Parallel.Invoke(
                    () => QuickSortParallel(arr, left, pivot - 1, comparer),
                    () => QuickSortParallel(arr, pivot + 1, right, comparer));
            }
        }

        private static void Swap<T>(T[] arr, int i, int j)
        {
            T temporary = arr[i];
            arr[i] = arr[j];
            arr[j] = temporary;
        }

        /// <summary>
        /// The middle element is the pivot and is parked at low. Smaller elements gather after it,
        /// and at the end the pivot is swapped to the boundary. For [5,2,8,1,9] the pivot is 8, the
        /// array ends as [1,2,5,8,9] and 3 is returned. Elements equal to the pivot stay to its
        /// right.
        /// </summary>
        private static int Partition<T>(T[] arr, int low, int high, Comparer<T> comparer)
        {
            // move pivot to front
            int position = (high + low) / 2;
            T pivot = arr[position];
            Swap(arr, low, position);
            int left = low;
            // from left to right, check if item less than pivot, and sort
            for (int i = low + 1; i <= high; i++)
            {
                if (comparer.Compare(arr[i], pivot) < 0)
                {
                    left++;
                    Swap(arr, i, left);
                }
            }
            Swap(arr, low, left);
            return left;
        }
    }

    /// <summary>
    /// Only Key decides the order; Items plays no part in comparison.
    /// </summary>
    public class SortWrapper<T> : IComparable<SortWrapper<T>>
    {
        public IComparable Key { get; set; }
        public T[] Items { get; set; }

        /// <summary>
        /// A null key sorts first; two null keys are equal.
        /// </summary>
        public int CompareTo(SortWrapper<T> other)
        {
            if (Key == null)
                return other.Key == null ? 0 : -1;
            if (other.Key == null)
                return 1;
            return Key.CompareTo(other.Key);
        }

        public override string ToString()
        {
            return Key?.ToString();
        }
    }
}
