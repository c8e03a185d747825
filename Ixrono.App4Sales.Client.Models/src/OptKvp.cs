/*
 * A mutable key-value pair, unlike KeyValuePair, whose members are read-only.
 */
namespace Ixrono.App4Sales.Client.Models
{
    public class OptKvp<TKey,TValue>
    {
        public TKey Key { get; set; }
        public TValue Value { get; set; }
    }
}
