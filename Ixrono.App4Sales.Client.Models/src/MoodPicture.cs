/*
 * A lookbook picture whose Guid Id is what Edition.MoodPictures refers to. It holds a url,
 * ScreenPercentage, ordering Sequence, item filters, and linked items by code.
 */
using System;
using System.Collections.Generic;
using Ixrono.App4Sales.Client.Models.Interfaces;

namespace Ixrono.App4Sales.Client.Models
{
    public class MoodPicture : MultiMediaFileInfo, ILookbookItem
    {
        public Guid Id { get; set; }
        public List<ItemClassLite> ItemFilters { get; set; }
        public List<LinkedItem> LinkedItems { get; set; }
        public int ScreenPercentage { get; set; }
        public int Sequence { get; set; }
        public string Url { get; set; }
        public string Name { get; set; }
        public List<Translation> Descriptions { get; set; }
    }
}
