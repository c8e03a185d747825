/*
 * Shows one item picture with an optional thumbnail strip. Prepare turns the request's image keys
 * into URLs through ItemService; the first becomes the main image, and the strip is filled only
 * when there is more than one, so a single-image item shows none. Picking a thumbnail replaces
 * ImageUrl.
 */
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.ViewModels.Requests;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class PictureViewModel: A4SViewModelBase<PictureViewModelRequest>, IThumbnailViewModel
    {
        private string _imageUrl;
        public string ImageUrl
        {
            get => _imageUrl;
            set => SetProperty(() => ImageUrl, ref _imageUrl, value);
        }

        public string ItemCode { get; private set; }
        /// <summary>
        /// False when Thumbnails is null, which Prepare sets for zero or one image.
        /// </summary>
        public bool HasThumbnails => Thumbnails?.Count > 0;

        private List<string> _thumbnails;
        public List<string> Thumbnails
        {
            get => _thumbnails;
            set => SetProperty(() => Thumbnails, ref _thumbnails, value);
        }

        public override void Prepare(PictureViewModelRequest parameter)
        {
            ItemCode = parameter.ItemCode;

            // With an empty thumbnail list, FirstOrDefault passes null to GetImageUrl.
            ImageUrl = ItemService.GetImageUrl(parameter.Thumbnails.FirstOrDefault());

            if (parameter.Thumbnails.Count() > 1)
            {
                Thumbnails = parameter.Thumbnails.Select(x => ItemService.GetImageUrl(x)).ToList();
            }
            else
            {
                Thumbnails = null;
            }
        }

        public void ThumbnailSelected(string url)
        {
            ImageUrl = url;
        }
    }
}
