using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using BrilaTra.Library.Managers;
using PhoneHost;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Support;
using Xunit;

namespace BrilaTra.Tests
{
    /// <summary>
    /// DataManager's readers and writers against the service replacement, as the app calls them.
    /// </summary>
    public class RemoteDataTests
    {
        static DataManager Data => Service.Data;

        public RemoteDataTests() => Service.SignIn("reader@brilatra.test", "reader");

        [Fact]
        public void SignInWithACodeKeepsTheTokenAndTheProfile()
        {
            Assert.Equal(1, Data.Session.UserId);
            Assert.Equal(Data.Session.Token, BaseSingleton<Network>.Instance.Token);
            Assert.Equal("rita", Data.User);
            Assert.True(Data.HasProfile);
            Assert.Equal("en-US", Data.AppLanguage);
        }

        [Fact]
        public void SignInWithAFacebookTokenIsExchangedLikeACode()
        {
            Data.CleanSessionAndConfigurations();

            Assert.True(Service.Run(() => Data.LoginWithFacebook("fb-reader@brilatra.test")));
            Assert.Equal(1, Data.Session.UserId);
        }

        [Fact]
        public void ARefusedCallReachesTheCallerWithTheServiceMessage()
        {
            var refused = Assert.Throws<ServerException>(() => Service.Run(() => Data.Login("no-such-code")));

            Assert.Equal("The sign-in code is not valid. Sign in again.", refused.Message);
        }

        [Fact]
        public void ProfileCarriesTheActiveSubscription()
        {
            var profile = Service.Run(() => Data.GetProfile());

            Assert.True(profile.HasSubcriptions);
            Assert.Equal("reader@brilatra.test", profile.Email);
            Assert.False(profile.ValidSubscription.IsTrial);
        }

        [Fact]
        public void GetProfileGivesATrialOnlyToAReaderWhoNeverSubscribed()
        {
            Service.SignIn("new@brilatra.test", "new");
            Assert.True(Service.Run(() => Data.GetProfile()).HasSubcriptions);
            Assert.True(Service.Run(() => Data.GetProfile()).ValidSubscription.IsTrial);

            Service.SignIn("lapsed@brilatra.test", "lapsed");
            var lapsed = Service.Run(() => Data.GetProfile());
            Assert.False(lapsed.HasSubcriptions);
            Assert.False(lapsed.Subscriptions.Single().IsTrial);
        }

        [Fact]
        public void DevotionsComeTwentyAPageWithThePageCount()
        {
            Assert.Equal(20, Service.Run(() => Data.GetDevotions(1)).Count);
            Assert.Equal(2, Data.GetDevotionalsCountPage());
            Assert.Equal("Enough for Today", Service.Run(() => Data.GetDevotions(2)).Last().Title);
        }

        [Fact]
        public void SearchSendsTheFilterWithItsOwnPageCount()
        {
            var found = Service.Run(() => Data.GetFilterDevotions(1, "still waters"));

            Assert.Equal("Still Waters", found.Single().Title);
            Assert.Equal(1, Data.GetDevotionalsSearchCountPage());
        }

        [Fact]
        public void DevotionAuthorBlogPostsAndVerseAreRead()
        {
            var devotion = Service.Run(() => Data.GetDevotion("25"));
            var author = Service.Run(() => Data.GetAuthor("25"));
            var verse = Service.Run(() => Data.GetBibleVerse(devotion.ReadingVerseIds[0]));

            Assert.Equal("Psalm 23:1-3", devotion.ReadingReference);
            Assert.Equal("Ruth Alvarez", author.Name);
            Assert.Equal(2, Service.Run(() => Data.GetBlogSpotByAuthorId(author.Id)).Count);
            Assert.Equal("The LORD is my shepherd; I shall not want.", verse.Text);
        }

        [Fact]
        public void CommentsComeInPagesAndASentOneIsListedFirst()
        {
            Assert.Equal(10, Service.Run(() => Data.GetComments("25", 1)).Count);
            Assert.Equal(2, Service.Run(() => Data.GetComments("25", 2)).Count);

            Assert.True(Service.Run(() => Data.SendComment("24", "Found, too.")));
            Assert.Equal("Found, too.", Service.Run(() => Data.GetComments("24", 1)).First().Body);
        }

        [Fact]
        public void BookmarksAreSavedUpdatedListedAndDeleted()
        {
            Assert.True(Service.Run(() => Data.SaveBookmark(new Models.BookmarkModel { DevotionId = "3", Note = "garden" })));
            Assert.True(Service.Run(() => Data.CheckDevotionBookmark("3")));

            var bookmark = Service.Run(() => Data.GetBookmarks()).Single(b => b.DevotionId == "3");
            Assert.Equal("Rooted", bookmark.Title);
            bookmark.Note = "vine";
            Assert.True(Service.Run(() => Data.UpdateBookmark(bookmark)));
            Assert.Equal("vine", Service.Run(() => Data.GetBookmarks()).Single(b => b.DevotionId == "3").Note);
            Assert.Equal("3", Service.Run(() => Data.GetDevotionIdFromBookmark(bookmark.Id)));

            Assert.True(Service.Run(() => Data.DeleteBookmarks(bookmark.Id)));
            Assert.False(Service.Run(() => Data.CheckDevotionBookmark("3")));
        }

        [Fact]
        public void NotificationChannelsAreSubscribedAndUnsubscribed()
        {
            Assert.Equal("email", Service.Run(() => Data.GetNotificationChannel("en", "email")).Type);

            Service.Run(async () => { await Data.CreateMobilePushNotfication(); await Data.CreateEmailNotfication(); return 0; });
            Assert.True(Service.Run(() => Data.HasMobileNotification()));
            Assert.True(Service.Run(() => Data.HasEmailNotification()));

            Service.Run(async () => { await Data.DeleteMobilePushNotfication(); await Data.DeleteEmailNotfication(); return 0; });
            Assert.False(Service.Run(() => Data.HasMobileNotification()));
            Assert.False(Service.Run(() => Data.HasEmailNotification()));
        }

        [Fact]
        public void AnErrorIsWrittenToTheRemoteLog()
        {
            var error = "test error " + Guid.NewGuid();
            Data.AddError("RemoteDataTests", error);

            using var client = new HttpClient();
            Assert.True(Phone.Loop.RunUntil(() => client.GetStringAsync(TestPhone.ServiceUrl + "/firebase/errors.json").Result.Contains(error)));
        }
    }

    /// <summary>
    /// Runs the app's calls on the phone's main loop and signs readers in through the service's
    /// login page, as the login pop-up gets its code.
    /// </summary>
    static class Service
    {
        public static DataManager Data => BaseSingleton<DataManager>.Instance;

        public static T Run<T>(Func<Task<T>> call)
        {
            Task<T> task = null;
            TestPhone.OnPhone(() => task = call());
            Phone.Loop.RunUntil(() => task.IsCompleted);
            return task.GetAwaiter().GetResult();
        }

        public static void SignIn(string email, string password)
        {
            TestPhone.Init();
            using var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            var redirect = client.GetAsync($"{TestPhone.ServiceUrl}/login?email={email}&password={password}").Result.Headers.Location.ToString();
            Assert.True(Run(() => Data.Login(redirect.Substring(26))));
        }
    }
}
