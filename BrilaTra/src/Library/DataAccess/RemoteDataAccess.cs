/*
 * Builds URLs under ConfigValues.ServiceUrl plus "/api/", sends them through the Network singleton
 * and reads the JSON that comes back, mostly from its "data" member. Reads hand that raw JSON to
 * DataManager's CacheData before models are built from it, so the cache keeps the service's shape.
 * Paged devotion reads also tell DataManager the total page count. Most writes return true once
 * the call completes, and profile changes refresh the cached profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Plugin.InAppBilling;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Support;
using BrilaTra.Library.Interfaces;
using BrilaTra.Library.Managers;
using BrilaTra.Library.Support;
using BrilaTra.Library.Supports;
using BrilaTra.Models;

namespace BrilaTra.Library.DataAccess
{
    /// <summary>
    /// The service's JSON API over Network, with the session token Network holds. Each successful
    /// read is handed to DataManager's cache; a refused call throws ServerException with the
    /// service's message.
    /// </summary>
    public class RemoteDataAccess : IRemoteDataAccess
    {
        /// <summary>
        /// Both singletons are looked up on every use, so a replaced CacheData is picked up without
        /// this class holding it.
        /// </summary>
        Network Network => BaseSingleton<Network>.Instance;

        ICacheDataAccess Cache => BaseSingleton<DataManager>.Instance.CacheData;

        /// <summary>
        /// For example, the path "me" gives ServiceUrl + "/api/me".
        /// </summary>
        static string Url(string path) => ConfigValues.ServiceUrl + "/api/" + path;

        /// <summary>
        /// A value escaped for the URL.
        /// </summary>
        static string EscapeForUrl(object value) => Uri.EscapeDataString(value?.ToString() ?? "");

        #region Sign-in

        /// <summary>
        /// The whole response maps to LoginModel, not its "data" member.
        /// </summary>
        public async Task<LoginModel> Login(string code) => (await Network.Post(Url("auth/code"), new { code })).ToObject<LoginModel>();

        public async Task<LoginModel> LoginWithFacebook(string token) => (await Network.Post(Url("auth/facebook"), new { token })).ToObject<LoginModel>();

        public async Task<LoginModel> LoginWithApple(AppleAccount appleAccount)
        {
            // Name is sent as first_name and LastName as last_name.
            var account = new { user_id = appleAccount.UserId, email = appleAccount.Email, first_name = appleAccount.Name, last_name = appleAccount.LastName };

            return (await Network.Post(Url("auth/apple"), account)).ToObject<LoginModel>();
        }

        #endregion

        #region Profile and subscriptions

        public async Task<ProfileModel> GetProfile()
        {
            // The profile is cached before the model is built, so later cache reads get this copy.
            var profile = (JObject)(await Network.Get(Url("me")))["data"];
            Cache.SaveProfile(profile);

            return new ProfileModel(profile);
        }

        /// <summary>
        /// The response is ignored; only a refusal matters.
        /// </summary>
        public async Task GenerateTrialSubscription() => await Network.Post(Url("me/trial"));

        public Task<bool> VerifyReceiptGoogle(InAppBillingPurchase receipt) => VerifyReceipt("google", receipt);

        public Task<bool> VerifyReceiptApple(InAppBillingPurchase receipt) => VerifyReceipt("apple", receipt);

        async Task<bool> VerifyReceipt(string store, InAppBillingPurchase receipt)
        {
            var body = new
            {
                product_id = receipt.ProductId,
                purchase_token = receipt.PurchaseToken,
                transaction_id = receipt.Id,
                transaction_date = receipt.TransactionDateUtc,
                auto_renewing = receipt.AutoRenewing
            };

            // If "valid" is missing, the bool cast throws instead of returning false.
            return (bool)(await Network.Post(Url("receipts/" + store), body))["valid"];
        }

        /// <summary>
        /// True when another reader already has the name.
        /// </summary>
        public async Task<bool> VerifyUserName(string userName) => (bool)(await Network.Get(Url("usernames/" + EscapeForUrl(userName))))["exists"];

        /// <summary>
        /// The photo (a data URI) is sent only when the reader picked one.
        /// </summary>
        public async Task<bool> SaveProfileChanges(string profilePhoto, string userName, string language)
        {
            // The username and language are sent on every save.
            var changes = new JObject { ["username"] = userName, ["language"] = language };

            if (!string.IsNullOrEmpty(profilePhoto))
            {
                // The photo is nested as {"url": photo}.
                changes["image"] = new JObject { ["url"] = profilePhoto };
            }

            // The cache takes the profile the service returns, not the changes that were sent;
            // true is reached only if the PUT does not throw.
            Cache.SaveProfile((JObject)(await Network.Put(Url("me/profile"), changes))["data"]);

            return true;
        }

        #endregion

        #region Devotions, authors and verses

        /// <summary>
        /// A page of 20; DataManager learns the number of pages.
        /// </summary>
        public async Task<List<DevotionModel>> GetDevotions(string language, int page)
        {
            // For example, language "en" and page 2 give devotions?locale=en&page=2. The page is
            // an int and is not escaped.
            var response = await Network.Get(Url($"devotions?locale={EscapeForUrl(language)}&page={page}"));
            var devotions = (JArray)response["data"];

            // The page count from meta.total_pages is stored before the page is cached.
            BaseSingleton<DataManager>.Instance.SetDevotionalsCountPage((int)response["meta"]["total_pages"]);
            Cache.SaveDevotions(language, page, devotions);

            return devotions.Select(devotion => new DevotionModel((JObject)devotion)).ToList();
        }

        public async Task<List<DevotionModel>> GetFilterDevotions(string language, int page, string filter)
        {
            // The filter is escaped, so "love & hope" is sent as love%20%26%20hope.
            var response = await Network.Get(Url($"devotions/search?locale={EscapeForUrl(language)}&filter={EscapeForUrl(filter)}&page={page}"));
            var devotions = (JArray)response["data"];

            // Search results have their own page count, apart from the plain list.
            BaseSingleton<DataManager>.Instance.SetDevotionalsSearchCountPage((int)response["meta"]["total_pages"]);
            Cache.SaveFilterDevotions(language, page, filter, devotions);

            return devotions.Select(devotion => new DevotionModel((JObject)devotion)).ToList();
        }

        public async Task<DevotionModel> GetDevotion(string devotionId)
        {
            var devotion = (JObject)(await Network.Get(Url("devotions/" + EscapeForUrl(devotionId))))["data"];
            Cache.SaveDevotion(devotion);

            return new DevotionModel(devotion);
        }

        public async Task<AuthorModel> GetAuthor(string devotionId)
        {
            var author = (JObject)(await Network.Get(Url($"devotions/{EscapeForUrl(devotionId)}/author")))["data"];
            // The author is cached under the devotion id, matching the cache's
            // GetAuthor(devotionId).
            Cache.SaveAuthor(devotionId, author);

            return new AuthorModel(author);
        }

        public async Task<List<BlogPostModel>> GetBlogSpotByAuthorId(string authorId)
        {
            var posts = (JArray)(await Network.Get(Url($"authors/{EscapeForUrl(authorId)}/blog_posts")))["data"];
            Cache.SaveBlogSpotByAuthorId(authorId, posts);

            return posts.Select(post => new BlogPostModel((JObject)post)).ToList();
        }

        public async Task<BibleVerseModel> GetBibleVerse(string bibleVerseId)
        {
            var verse = (JObject)(await Network.Get(Url("bible_verses/" + EscapeForUrl(bibleVerseId))))["data"];
            Cache.SaveBibleVerse(bibleVerseId, verse);

            return new BibleVerseModel(verse);
        }

        #endregion

        #region Bookmarks

        public async Task<List<BookmarkModel>> GetBookmarks()
        {
            // Bookmarks are not cached.
            var bookmarks = (JArray)(await Network.Get(Url("bookmarks")))["data"];

            return bookmarks.Select(bookmark => Bookmark((JObject)bookmark)).ToList();
        }

        /// <summary>
        /// The service sends each bookmark with its devotion's id, title, square image and date.
        /// </summary>
        static BookmarkModel Bookmark(JObject json)
        {
            // The devotion sits under attributes, and all four fields must be present: a missing
            // one gives null, and ToString on it throws.
            var devotion = json["attributes"]["devotion"];

            // These properties are set after the constructor runs, so they take the nested values.
            return new BookmarkModel(json)
            {
                DevotionId = devotion["id"].ToString(),
                Title = devotion["title"].ToString(),
                ImageSquare = devotion["image_square"].ToString(),
                MeditationDate = devotion["meditation_date"].ToString()
            };
        }

        public async Task<bool> CheckDevotionBookmark(string devotionId) => (bool)(await Network.Get(Url($"devotions/{EscapeForUrl(devotionId)}/bookmarked")))["bookmarked"];

        public async Task<bool> SaveBookmark(BookmarkModel bookmark)
        {
            // Only the devotion id and the note are sent; the bookmark's Id is not.
            await Network.Post(Url("bookmarks"), new { devotion_id = bookmark.DevotionId, notes = bookmark.Note });

            return true;
        }

        public async Task<bool> UpdateBookmark(BookmarkModel bookmark)
        {
            // The numeric Id is added to the path unescaped.
            await Network.Put(Url("bookmarks/" + bookmark.Id), new { notes = bookmark.Note });

            return true;
        }

        public async Task<bool> DeleteBookmarks(int bookmarkId)
        {
            await Network.Delete(Url("bookmarks/" + bookmarkId));

            return true;
        }

        public async Task<string> GetDevotionIdFromBookmark(int bookmarkId)
        {
            // A missing devotion_id casts to null, and that null is cached as it is.
            var devotionId = (string)(await Network.Get(Url($"bookmarks/{bookmarkId}/devotion")))["devotion_id"];
            Cache.SaveDevotionIdFromBookmark(bookmarkId, devotionId);

            return devotionId;
        }

        #endregion

        #region Comments

        public async Task<List<CommentModel>> GetComments(string devotionId, int page)
        {
            // Comments are cached per devotion and page.
            var comments = (JArray)(await Network.Get(Url($"devotions/{EscapeForUrl(devotionId)}/comments?page={page}")))["data"];
            Cache.SaveComments(devotionId, page, comments);

            return comments.Select(comment => new CommentModel((JObject)comment)).ToList();
        }

        public async Task<bool> SendComment(string devotionId, string comment)
        {
            await Network.Post(Url($"devotions/{EscapeForUrl(devotionId)}/comments"), new { body = comment });

            return true;
        }

        #endregion

        #region Notifications

        public async Task<NotificationChannelModel> GetNotificationChannel(string appLanguage, string type)
        {
            // The channel is cached under language and type.
            var channel = (JObject)(await Network.Get(Url($"notification_channels?locale={EscapeForUrl(appLanguage)}&type={EscapeForUrl(type)}")))["data"];
            Cache.SaveNotificationChannel(appLanguage, type, channel);

            return new NotificationChannelModel(channel);
        }

        /// <summary>
        /// Push and email each use one path for GET, POST and DELETE; the HTTP method picks the
        /// action.
        /// </summary>
        public async Task<bool> HasMobileNotification() => (bool)(await Network.Get(Url("notifications/push")))["enabled"];

        public async Task<bool> HasEmailNotification() => (bool)(await Network.Get(Url("notifications/email")))["enabled"];

        public async Task CreateMobilePushNotfication(NotificationChannelModel channel, string token) => await Network.Post(Url("notifications/push"), new { channel_id = channel.Id, token });

        public async Task DeleteMobilePushNotfication() => await Network.Delete(Url("notifications/push"));

        public async Task CreateEmailNotfication(NotificationChannelModel channel, string email) => await Network.Post(Url("notifications/email"), new { channel_id = channel.Id, email });

        public async Task DeleteEmailNotfication() => await Network.Delete(Url("notifications/email"));

        #endregion
    }
}
