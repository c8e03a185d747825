/*
 * A field that an OCR value can be assigned to, with its sort number.
 */
namespace Ixrono.App4Sales.Client.Models
{
    public class OcrFieldSelection
    {
        public int SortNumber { get; set; }
        public string EntityName { get; set; }
        public string Name { get; set; }
        public string UniqueName { get; set; }
    }
}
