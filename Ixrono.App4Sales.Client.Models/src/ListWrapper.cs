/*
 * A List subclass that reserves capacity up front and exposes itself as Source, typed as
 * IEnumerable.
 */
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Models
{
    public class ListWrapper<T> : List<T>
    {
        public ListWrapper(int capacity) : base(capacity)
        {
        }

        public IEnumerable<T> Source => this;
    }
}
