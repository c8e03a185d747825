/*
 * Passes an item code and its thumbnail strings to a picture view; the list reference is stored as
 * given, not copied.
 */
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Core.ViewModels.Requests
{
    public class PictureViewModelRequest
    {
        public PictureViewModelRequest(string itemCode, List<string> thumbnails)
        {
            ItemCode = itemCode;
            Thumbnails = thumbnails;
        }

        public string ItemCode { get; set; }
        public List<string> Thumbnails { get; set; }
    }
}
