using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;

namespace Ixrono.App4Sales.Client.Models
{
    /// <summary>
    /// The administrations on this device; the current one is the one marked IsCurrent.
    /// </summary>
    public class Administrations
    {
        [JsonIgnore]
        public Administration Current => List.FirstOrDefault(x => x.IsCurrent);

        public ObservableCollection<Administration> List { get; set; } = new ObservableCollection<Administration>();
    }
}
