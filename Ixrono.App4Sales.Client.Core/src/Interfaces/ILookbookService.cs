/*
 * Lookbook content: editions, mood pictures and image URLs.
 */
using Ixrono.App4Sales.Client.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixrono.App4Sales.Client.Core.Interfaces
{
    public interface ILookbookService
    {
        Task<List<Edition>> GetEditions();
        Task<List<MoodPicture>> GetMoodPictures();
        MoodPicture GetMoodPictureById(Guid id);
        /// <summary>
        /// isEdition selects whether id is treated as an edition image or a mood picture image.
        /// </summary>
        string GetImageUrl(string id, bool isEdition);
    }
}
