using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.InAppBilling;
using BrilaTra.Library.Interfaces;
using BrilaTra.Library.Supports;
using BrilaTra.Models;

namespace BrilaTra.Library.DataAccess
{
    public class RemoteDataAccess : IRemoteDataAccess
    {
        public Task<LoginModel> Login(string code) => throw new NotImplementedException();
        public Task<LoginModel> LoginWithFacebook(string token) => throw new NotImplementedException();
        public Task<LoginModel> LoginWithApple(AppleAccount appleAccount) => throw new NotImplementedException();
        public Task<ProfileModel> GetProfile() => throw new NotImplementedException();
        public Task GenerateTrialSubscription() => throw new NotImplementedException();
        public Task<bool> VerifyReceiptGoogle(InAppBillingPurchase receipt) => throw new NotImplementedException();
        public Task<bool> VerifyReceiptApple(InAppBillingPurchase receipt) => throw new NotImplementedException();
        public Task<bool> VerifyUserName(string userName) => throw new NotImplementedException();
        public Task<bool> SaveProfileChanges(string profilePhoto, string userName, string language) => throw new NotImplementedException();
        public Task<List<DevotionModel>> GetDevotions(string language, int page) => throw new NotImplementedException();
        public Task<List<DevotionModel>> GetFilterDevotions(string language, int page, string filter) => throw new NotImplementedException();
        public Task<DevotionModel> GetDevotion(string devotionId) => throw new NotImplementedException();
        public Task<AuthorModel> GetAuthor(string devotionId) => throw new NotImplementedException();
        public Task<List<BlogPostModel>> GetBlogSpotByAuthorId(string authorId) => throw new NotImplementedException();
        public Task<BibleVerseModel> GetBibleVerse(string bibleVerseId) => throw new NotImplementedException();
        public Task<List<BookmarkModel>> GetBookmarks() => throw new NotImplementedException();
        public Task<bool> CheckDevotionBookmark(string devotionId) => throw new NotImplementedException();
        public Task<bool> SaveBookmark(BookmarkModel bookmark) => throw new NotImplementedException();
        public Task<bool> UpdateBookmark(BookmarkModel bookmark) => throw new NotImplementedException();
        public Task<bool> DeleteBookmarks(int bookmarkId) => throw new NotImplementedException();
        public Task<string> GetDevotionIdFromBookmark(int bookmarkId) => throw new NotImplementedException();
        public Task<List<CommentModel>> GetComments(string devotionId, int page) => throw new NotImplementedException();
        public Task<bool> SendComment(string devotionId, string comment) => throw new NotImplementedException();
        public Task<NotificationChannelModel> GetNotificationChannel(string appLanguage, string type) => throw new NotImplementedException();
        public Task<bool> HasMobileNotification() => throw new NotImplementedException();
        public Task<bool> HasEmailNotification() => throw new NotImplementedException();
        public Task CreateMobilePushNotfication(NotificationChannelModel channel, string token) => throw new NotImplementedException();
        public Task DeleteMobilePushNotfication() => throw new NotImplementedException();
        public Task CreateEmailNotfication(NotificationChannelModel channel, string email) => throw new NotImplementedException();
        public Task DeleteEmailNotfication() => throw new NotImplementedException();
    }
}
