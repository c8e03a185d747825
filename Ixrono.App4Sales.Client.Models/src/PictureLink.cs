/*
 * Links an item to one picture id, ordered by Sequence.
 */
namespace Ixrono.App4Sales.Client.Models
{
    public class PictureLink
    {
        public int Sequence { get; set; }
        public string ItemPictureId { get; set; }
    }
}
