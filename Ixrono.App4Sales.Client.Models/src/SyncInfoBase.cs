/*
 * A count and the date of the last sync; the parameterless constructor leaves Count at zero and
 * LastSyncDate null.
 */
using System;

namespace Ixrono.App4Sales.Client.Models
{
    public class SyncInfoBase
    {
        public DateTime? LastSyncDate { get; set; }
        public SyncInfoBase()
        {
        }

        public SyncInfoBase(int count, DateTime lastUpdated)
        {
            Count = count;
            LastSyncDate = lastUpdated;
        }

        public int Count { get; set; }
    }
}
