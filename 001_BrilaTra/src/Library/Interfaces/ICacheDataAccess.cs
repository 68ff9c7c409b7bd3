using System.Collections.Generic;
using BrilaTra.Models;

namespace BrilaTra.Library.Interfaces
{
    /// <summary>
    /// What the service gave last, kept on the device. fromRemote is true when the entry came from
    /// the service during this run of the app.
    /// </summary>
    public interface ICacheDataAccess
    {
        ProfileModel GetProfile(out bool fromRemote);
        List<DevotionModel> GetDevotions(string language, int page, out bool fromRemote);
        List<DevotionModel> GetFilterDevotions(string language, int page, string filter, out bool fromRemote);
        DevotionModel GetDevotion(string devotionId, out bool fromRemote);
        AuthorModel GetAuthor(string devotionId, out bool fromRemote);
        List<BlogPostModel> GetBlogSpotByAuthorId(string authorId, out bool fromRemote);
        BibleVerseModel GetBibleVerse(string bibleVerseId, out bool fromRemote);
        string GetDevotionIdFromBookmark(int bookmarkId, out bool fromRemote);
        List<CommentModel> GetComments(string devotionId, int page, out bool fromRemote);
        NotificationChannelModel GetNotificationChannel(string appLanguage, string type, out bool fromRemote);

        bool UpdateDevotion(string devotionId, int commentsCount);
    }
}
