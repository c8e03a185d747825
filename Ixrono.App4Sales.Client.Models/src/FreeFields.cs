/*
 * A set of free fields with translated captions and a fallback DefaultCaption; it carries a batch
 * Index and is identified by UniqueId.
 */
using System.Collections.Generic;
using Ixrono.App4Sales.Client.Models.Interfaces;
using Ixrono.MvvmcrossEx.Interfaces;

namespace Ixrono.App4Sales.Client.Models
{
    public class FreeFields : IBatchIndex, IIdentifier
    {
        public List<FreeField> Fields { get; set; }
        public List<Translation> Captions { get; set; }
        public string DefaultCaption { get; set; }
        public string UniqueId { get; set; }
        public int Index { get; set; }
    }
}
