using System;
using System.Collections.Generic;
using BrilaTra.Library.Interfaces;
using BrilaTra.Models;

namespace BrilaTra.Library.DataAccess
{
    public class CacheDataAccess : ICacheDataAccess
    {
        public ProfileModel GetProfile(out bool fromRemote) { fromRemote = false; return null; }
        public List<DevotionModel> GetDevotions(string language, int page, out bool fromRemote) { fromRemote = false; return null; }
        public List<DevotionModel> GetFilterDevotions(string language, int page, string filter, out bool fromRemote) { fromRemote = false; return null; }
        public DevotionModel GetDevotion(string devotionId, out bool fromRemote) { fromRemote = false; return null; }
        public AuthorModel GetAuthor(string devotionId, out bool fromRemote) { fromRemote = false; return null; }
        public List<BlogPostModel> GetBlogSpotByAuthorId(string authorId, out bool fromRemote) { fromRemote = false; return null; }
        public BibleVerseModel GetBibleVerse(string bibleVerseId, out bool fromRemote) { fromRemote = false; return null; }
        public string GetDevotionIdFromBookmark(int bookmarkId, out bool fromRemote) { fromRemote = false; return null; }
        public List<CommentModel> GetComments(string devotionId, int page, out bool fromRemote) { fromRemote = false; return null; }
        public NotificationChannelModel GetNotificationChannel(string appLanguage, string type, out bool fromRemote) { fromRemote = false; return null; }
        public bool UpdateDevotion(string devotionId, int commentsCount) => false;
    }
}
