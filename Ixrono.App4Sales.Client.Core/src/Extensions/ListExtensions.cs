/*
 * Projects each element through the given delegate into a new list, evaluated at once rather than
 * lazily.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ixrono.App4Sales.Client.Core.Extensions
{
    public static class ListExtensions
    {
        public delegate TOutput ConvertAction<TOutput, TInput>(TInput input);

        public static List<TOutput> ConvertAll<TInput, TOutput>(this IEnumerable<TInput> input, ConvertAction<TOutput, TInput> action)
        {
            return input.Select(e => action.Invoke(e)).ToList();
        }
    }
}
