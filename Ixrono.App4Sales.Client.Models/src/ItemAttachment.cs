/*
 * A command string with its parameters and values, each kept as plain text.
 */
namespace Ixrono.App4Sales.Client.Models
{
    public class ItemAttachment
    {
        public string Command { get; set; }
        public string Parameters { get; set; }
        public string Values { get; set; }
    }
}
