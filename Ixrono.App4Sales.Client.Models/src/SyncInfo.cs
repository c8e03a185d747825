/*
 * A named sync entry whose activated flag is set by the constructor; Status stays null and
 * HasError false until they are assigned.
 */
using Ixrono.App4Sales.Client.Models.Enums;

namespace Ixrono.App4Sales.Client.Models
{
    public class SyncInfo
    {
        public SyncInfo(bool activated, string name)
        {
            Activated = activated;
            Name = name;
        }

        public string Name { get; set; }
        public SyncStatus? Status { get; set; }
        public bool Activated { get; set; }
        public bool HasError { get; set; }
    }
}
