using System;

namespace Ixrono.App4Sales.Client.Models
{
    public class LookbookItem
    {
        public Action OnClick { get; set; }
        public Action OnLongClick { get; set; }
        public Guid MoodPictureId { get; set; }
        public int EditionId { get; set; }
        public int Sequence { get; set; }
        public int Size { get; set; }
        public string DisplayName { get; set; }
        public bool IsEdition { get; set; }
    }
}
