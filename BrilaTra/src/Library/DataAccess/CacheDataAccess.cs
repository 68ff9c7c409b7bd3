/*
 * Keeps each answer of the service as compact JSON in one SQLite row, found by a string key such
 * as "devotions/{language}/{page}", and turns it back into models on read. Every reader goes
 * through Read with a builder that shapes the parsed token, and every writer goes through Write. A
 * reader and its saver must therefore build the same key. A page of devotions is written as each
 * devotion first and then the list of their ids, and reading the page looks each id up again
 * through GetDevotion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SilentiumApps.Xamarin.Base.DataAccess;
using SQLite;
using BrilaTra.Library.Interfaces;
using BrilaTra.Models;

namespace BrilaTra.Library.DataAccess
{
    /// <summary>
    /// The service's JSON, one row a key, in the cache database. An instance stands for one run
    /// of the app (DataManager.Init takes a new one at each start): rows it stored are fromRemote,
    /// rows of an earlier run are not. Devotions are kept one row each; a page of devotions keeps
    /// their ids, so a changed devotion shows in every page that holds it.
    /// </summary>
    public class CacheDataAccess : ICacheDataAccess
    {
        /// <summary>
        /// A new 32-digit hex id for each instance; Write stamps it on every row and Read compares
        /// it.
        /// </summary>
        readonly string run = Guid.NewGuid().ToString("N");

        SQLiteConnection Connection => SQLiteHelper.Instance.Connection;

        public CacheDataAccess()
        {
            // Creates the table when it is missing, so the first Find or InsertOrReplace has a
            // table to work on.
            Connection.CreateTable<CacheEntry>();
        }

        #region Readers

        /// <summary>
        /// The fixed key means only one profile is kept at a time; saving another replaces it.
        /// </summary>
        public ProfileModel GetProfile(out bool fromRemote) => Read("profile", out fromRemote, json => new ProfileModel((JObject)json));

        public List<DevotionModel> GetDevotions(string language, int page, out bool fromRemote) => ReadDevotions($"devotions/{language}/{page}", out fromRemote);

        public List<DevotionModel> GetFilterDevotions(string language, int page, string filter, out bool fromRemote) => ReadDevotions($"search/{language}/{page}/{filter}", out fromRemote);

        public DevotionModel GetDevotion(string devotionId, out bool fromRemote) => Read("devotion/" + devotionId, out fromRemote, json => new DevotionModel((JObject)json));

        public AuthorModel GetAuthor(string devotionId, out bool fromRemote) => Read("author/" + devotionId, out fromRemote, json => new AuthorModel((JObject)json));

        public List<BlogPostModel> GetBlogSpotByAuthorId(string authorId, out bool fromRemote) => Read("blogposts/" + authorId, out fromRemote, json => json.Select(post => new BlogPostModel((JObject)post)).ToList());

        public BibleVerseModel GetBibleVerse(string bibleVerseId, out bool fromRemote) => Read("verse/" + bibleVerseId, out fromRemote, json => new BibleVerseModel((JObject)json));

        /// <summary>
        /// The row holds a bare JSON string, which the cast reads back as the devotion id.
        /// </summary>
        public string GetDevotionIdFromBookmark(int bookmarkId, out bool fromRemote) => Read("bookmark/" + bookmarkId, out fromRemote, json => (string)json);

        public List<CommentModel> GetComments(string devotionId, int page, out bool fromRemote) => Read($"comments/{devotionId}/{page}", out fromRemote, json => json.Select(comment => new CommentModel((JObject)comment)).ToList());

        public NotificationChannelModel GetNotificationChannel(string appLanguage, string type, out bool fromRemote) => Read($"channel/{appLanguage}/{type}", out fromRemote, json => new NotificationChannelModel((JObject)json));

        /// <summary>
        /// A page of devotions, null when a devotion of it is no longer kept.
        /// </summary>
        List<DevotionModel> ReadDevotions(string key, out bool fromRemote)
        {
            // The page's flag comes from its id list; each devotion's own flag is read into kept
            // and dropped.
            var ids = Read(key, out fromRemote, json => json.Select(id => (string)id).ToList());
            var devotions = ids?.Select(id => GetDevotion(id, out bool kept)).ToList();

            // For ids ["a","b"] where the row "devotion/b" is gone, GetDevotion gives null for
            // "b", so the whole page counts as a miss.
            if (devotions == null || devotions.Contains(null))
            {
                // Reset so a caller that checks only the flag still sees a miss.
                fromRemote = false;
                return null;
            }

            return devotions;
        }

        T Read<T>(string key, out bool fromRemote, Func<JToken, T> build) where T : class
        {
            var entry = Connection.Find<CacheEntry>(key);
            // A row written at an earlier start carries another run id, so it reads as not fresh.
            fromRemote = entry != null && entry.Run == run;
            // The builder's casts throw when the stored JSON has another shape, for example an
            // array where an object is expected.
            return entry == null ? null : build(JToken.Parse(entry.Json));
        }

        #endregion

        #region Writers

        public void SaveProfile(JObject profile) => Write("profile", profile);

        public void SaveDevotions(string language, int page, JArray devotions) => WriteDevotions($"devotions/{language}/{page}", devotions);

        public void SaveFilterDevotions(string language, int page, string filter, JArray devotions) => WriteDevotions($"search/{language}/{page}/{filter}", devotions);

        /// <summary>
        /// Concatenating a string id token gives its bare value, so this key matches the one
        /// GetDevotion asks for.
        /// </summary>
        public void SaveDevotion(JObject devotion) => Write("devotion/" + devotion["id"], devotion);

        public void SaveAuthor(string devotionId, JObject author) => Write("author/" + devotionId, author);

        public void SaveBlogSpotByAuthorId(string authorId, JArray blogPosts) => Write("blogposts/" + authorId, blogPosts);

        public void SaveBibleVerse(string bibleVerseId, JObject bibleVerse) => Write("verse/" + bibleVerseId, bibleVerse);

        public void SaveDevotionIdFromBookmark(int bookmarkId, string devotionId) => Write("bookmark/" + bookmarkId, devotionId);

        public void SaveComments(string devotionId, int page, JArray comments) => Write($"comments/{devotionId}/{page}", comments);

        public void SaveNotificationChannel(string appLanguage, string type, JObject channel) => Write($"channel/{appLanguage}/{type}", channel);

        void WriteDevotions(string key, JArray devotions)
        {
            // The cast throws on an element that is not an object; saving the devotions before the
            // id list means the page's ids point at stored rows.
            foreach (JObject devotion in devotions)
            {
                SaveDevotion(devotion);
            }

            Write(key, new JArray(devotions.Select(devotion => devotion["id"])));
        }

        void Write(string key, JToken json)
        {
            // Replacing by primary key overwrites an older row and stamps it with this run.
            Connection.InsertOrReplace(new CacheEntry { Key = key, Json = json.ToString(Formatting.None), Run = run });
        }

        #endregion

        /// <summary>
        /// The cached devotion takes the new comment count; false when it is not cached.
        /// </summary>
        public bool UpdateDevotion(string devotionId, int commentsCount)
        {
            var entry = Connection.Find<CacheEntry>("devotion/" + devotionId);

            if (entry == null) return false;

            var devotion = JObject.Parse(entry.Json);
            // The row's JSON must hold an attributes object; otherwise the indexer gives null and
            // this line throws.
            devotion["attributes"]["comments_count"] = commentsCount;
            // Run is left as it was, so the edited row keeps its freshness.
            entry.Json = devotion.ToString(Formatting.None);

            // True only when exactly one row was updated.
            return Connection.Update(entry) == 1;
        }
    }

    /// <summary>
    /// One cached answer: its key, the service's JSON and the run that stored it.
    /// </summary>
    public class CacheEntry
    {
        /// <summary>
        /// One row per key; Find and InsertOrReplace both match on it.
        /// </summary>
        [PrimaryKey]
        public string Key { get; set; }

        public string Json { get; set; }

        public string Run { get; set; }
    }
}
