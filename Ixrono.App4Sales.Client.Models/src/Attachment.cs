/*
 * One file carried inline as base64 text, with its file name and a description.
 */
namespace Ixrono.App4Sales.Client.Models
{
    public class Attachment
    {
        public string ContentAsBase64 { get; set; }
        public string Description { get; set; }
        public string FileName { get; set; }
    }
}
