using System;
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Models
{
    public class SynchronizationResult
    {
        public SyncInfoBase CustomersSyncInfo { get; set; }
        public SyncInfoBase ItemsSyncInfo { get; set; }
        public Dictionary<string, DateTime> LastUpdated { get; set; } = new Dictionary<string, DateTime>();

        /// <summary>
        /// Records that the objects of this type were synchronised now.
        /// </summary>
        public void SetLastUpdated<TObject>()
        {
            LastUpdated[typeof(TObject).Name] = DateTime.Now;
        }
    }
}
