using System.Collections.ObjectModel;

namespace Ixrono.App4Sales.Client.Models
{
    public class Administrations
    {
        public Administration Current { get; set; }
        public ObservableCollection<Administration> List { get; set; }
    }
}
