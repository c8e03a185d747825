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
        /// <summary>A tile of a sub-edition: it has an edition id, a mood picture's tile has none.</summary>
        public bool IsEdition => EditionId != 0;
    }
}
