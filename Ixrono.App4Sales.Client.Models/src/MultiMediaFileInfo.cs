/*
 * Base for media records: a Hash string and a UniqueId.
 */
namespace Ixrono.App4Sales.Client.Models
{
    public class MultiMediaFileInfo
    {
        public string Hash { get; set; }
        public string UniqueId { get; set; }
    }
}
