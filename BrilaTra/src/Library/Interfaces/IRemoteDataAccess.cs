/*
 * Gathers the calls shared code makes to the web service: sign-in, profile and subscription,
 * devotion content, bookmarks, comments and notification settings. Every call is asynchronous.
 * Writes that return Task<bool> give true once the call succeeds, while the checks give the
 * service's answer. RemoteDataAccess implements it and also fills the device cache from the reads.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.InAppBilling;
using BrilaTra.Library.Supports;
using BrilaTra.Models;

namespace BrilaTra.Library.Interfaces
{
    /// <summary>
    /// The web service. A refused call throws ServerException with the service's message.
    /// </summary>
    public interface IRemoteDataAccess
    {
        /// <summary>
        /// All three sign-ins yield the same LoginModel.
        /// </summary>
        Task<LoginModel> Login(string code);
        Task<LoginModel> LoginWithFacebook(string token);
        Task<LoginModel> LoginWithApple(AppleAccount appleAccount);

        Task<ProfileModel> GetProfile();
        Task GenerateTrialSubscription();
        Task<bool> VerifyReceiptGoogle(InAppBillingPurchase receipt);
        Task<bool> VerifyReceiptApple(InAppBillingPurchase receipt);
        Task<bool> VerifyUserName(string userName);
        /// <summary>
        /// A null or empty profilePhoto keeps the current photo, since no image is sent.
        /// </summary>
        Task<bool> SaveProfileChanges(string profilePhoto, string userName, string language);

        Task<List<DevotionModel>> GetDevotions(string language, int page);
        Task<List<DevotionModel>> GetFilterDevotions(string language, int page, string filter);
        Task<DevotionModel> GetDevotion(string devotionId);
        Task<AuthorModel> GetAuthor(string devotionId);
        Task<List<BlogPostModel>> GetBlogSpotByAuthorId(string authorId);
        Task<BibleVerseModel> GetBibleVerse(string bibleVerseId);

        Task<List<BookmarkModel>> GetBookmarks();
        Task<bool> CheckDevotionBookmark(string devotionId);
        Task<bool> SaveBookmark(BookmarkModel bookmark);
        Task<bool> UpdateBookmark(BookmarkModel bookmark);
        /// <summary>
        /// Takes the bookmark's numeric id, not a devotion id.
        /// </summary>
        Task<bool> DeleteBookmarks(int bookmarkId);
        /// <summary>
        /// Also records the answer in the cache.
        /// </summary>
        Task<string> GetDevotionIdFromBookmark(int bookmarkId);

        Task<List<CommentModel>> GetComments(string devotionId, int page);
        Task<bool> SendComment(string devotionId, string comment);

        Task<NotificationChannelModel> GetNotificationChannel(string appLanguage, string type);
        Task<bool> HasMobileNotification();
        Task<bool> HasEmailNotification();
        Task CreateMobilePushNotfication(NotificationChannelModel channel, string token);
        Task DeleteMobilePushNotfication();
        Task CreateEmailNotfication(NotificationChannelModel channel, string email);
        Task DeleteEmailNotfication();
    }
}
