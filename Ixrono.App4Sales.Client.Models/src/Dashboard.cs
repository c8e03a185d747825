/*
 * A file stored as text Content, with its extension and a unique id, as IBase64File requires.
 */
using Ixrono.App4Sales.Client.Models.Interfaces;

namespace Ixrono.App4Sales.Client.Models
{
    public class Dashboard : IBase64File
    {
        public string Content { get; set; }
        public string Extension { get; set; }
        public string UniqueId { get; set; }
    }
}
