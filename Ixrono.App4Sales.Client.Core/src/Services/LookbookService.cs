/*
 * Lookbook data access: editions and mood pictures are read as lists from StorageService, and
 * image URLs are resolved in the folder that matches the picture kind.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Services.Storage;
using Ixrono.App4Sales.Client.Models;

namespace Ixrono.App4Sales.Client.Core.Services
{
    public class LookbookService : StorageBase, ILookbookService
    {
        public async Task<List<Edition>> GetEditions()
        {
            return await StorageService.GetListAsync<Edition>();
        }

        public async Task<List<MoodPicture>> GetMoodPictures()
        {
            return await StorageService.GetListAsync<MoodPicture>();
        }

        /// <summary>
        /// Uses the synchronous list read and returns null when the list is missing or no picture
        /// has this id.
        /// </summary>
        public MoodPicture GetMoodPictureById(Guid id)
        {
            var list = StorageService.GetList<MoodPicture>();

            return list?.FirstOrDefault(x => x.Id == id);
        }

        /// <summary>
        /// The isEdition flag chooses between the editions folder and the mood pictures folder.
        /// </summary>
        public string GetImageUrl(string id, bool isEdition)
        {
            return StorageService.GetImageUrl(isEdition ? Folder.ImagesEditions : Folder.ImagesMoodPictures, id);
        }
    }
}
