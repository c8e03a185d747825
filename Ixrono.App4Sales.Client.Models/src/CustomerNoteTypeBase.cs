/*
 * A note type. Key is virtual, so a subclass may override it.
 */
namespace Ixrono.App4Sales.Client.Models
{
    public class CustomerNoteTypeBase
    {
        public string ValueToBackoffice { get; set; }
        public virtual string Key { get; set; }
    }
}
