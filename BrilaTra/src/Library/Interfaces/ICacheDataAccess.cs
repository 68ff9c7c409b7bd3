using System.Collections.Generic;
using Newtonsoft.Json.Linq;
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

        /// <summary>
        /// The service's JSON of each successful read, stored by RemoteDataAccess under the keys
        /// the readers above ask with.
        /// </summary>
        void SaveProfile(JObject profile);
        void SaveDevotions(string language, int page, JArray devotions);
        void SaveFilterDevotions(string language, int page, string filter, JArray devotions);
        void SaveDevotion(JObject devotion);
        void SaveAuthor(string devotionId, JObject author);
        void SaveBlogSpotByAuthorId(string authorId, JArray blogPosts);
        void SaveBibleVerse(string bibleVerseId, JObject bibleVerse);
        void SaveDevotionIdFromBookmark(int bookmarkId, string devotionId);
        void SaveComments(string devotionId, int page, JArray comments);
        void SaveNotificationChannel(string appLanguage, string type, JObject channel);
    }
}
