/*
 * A lookbook edition: a multimedia file with a name, translated descriptions and an ordering
 * Sequence. Sub-editions are referenced by integer id, and mood pictures by Guid, which matches
 * MoodPicture.Id.
 */
using System;
using System.Collections.Generic;
using Ixrono.App4Sales.Client.Models.Interfaces;

namespace Ixrono.App4Sales.Client.Models
{
    public class Edition : MultiMediaFileInfo, ILookbookItem
    {
        public List<Guid> MoodPictures { get; set; }
        public List<int> SubEditions { get; set; }
        public bool IsHomeEdition { get; set; }
        public int EditionId { get; set; }
        public int Sequence { get; set; }
        public string Name { get; set; }
        public List<Translation> Descriptions { get; set; }
    }
}
