/*
 * Request body carrying one file as raw bytes and nothing else.
 */
namespace Ixrono.App4Sales.Client.Models.Requests
{
    public class OcrRequest
    {
        public byte[] File { get; set; }
    }
}
