/*
 * Checks what DataManager keeps between runs: a saved sign-in, cached devotions and authors served
 * when the service can't be reached, the alert and retry when nothing was cached, a flag that
 * tells data fetched this run from stored data, and comment counts written into cached lists. Each
 * test starts signed in, and Data.Init stands for a new run.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BrilaTra.Library.Managers;
using BrilaTra.Library.Support;
using BrilaTra.Pages;
using BrilaTra.Resources;
using PhoneHost;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.DataAccess;
using Xunit;
using static BrilaTra.Tests.NavigationTests;

namespace BrilaTra.Tests
{
    /// <summary>
    /// The session across restarts and the cache of what the service gave. A new run of the app
    /// is DataManager.Init, as each start calls it.
    /// </summary>
    public class CacheDataTests
    {
        static DataManager Data => Service.Data;

        static string T(string key) => BaseSingleton<LocalizedResources>.Instance[key];

        /// <summary>
        /// xUnit builds a new instance for each test, so each test begins with a fresh sign-in.
        /// </summary>
        public CacheDataTests() => Service.SignIn("reader@brilatra.test", "reader");

        [Fact]
        public void ARestartWithASavedSessionOpensTheMainLayout()
        {
            Phone.Start();

            Assert.IsType<LayoutPage>(Phone.App.MainPage);
        }

        [Fact]
        public void WhatWasReadIsServedOfflineAndWhatWasNotFails()
        {
            // These reads are made while the service answers, and they fill the cache that the
            // offline assertions below depend on.
            Service.Run(() => Data.GetDevotions(1));
            Service.Run(() => Data.GetAuthor("25"));
            var online = ConfigValues.ServiceUrl;
            try
            {
                // Calls to this address fail, as the unread id 999 shows. After Data.Init,
                // whatever still comes back is read from the cache.
                ConfigValues.ServiceUrl = "http://127.0.0.1:9";
                Data.Init();

                Assert.Equal(20, Service.Run(() => Data.GetDevotions(1)).Count);
                Assert.Equal("I Shall Not Want", Service.Run(() => Data.GetDevotion("25")).Title);
                Assert.Equal("Ruth Alvarez", Service.Run(() => Data.GetAuthor("25")).Name);
                Assert.ThrowsAny<Exception>(() => Service.Run(() => Data.GetDevotion("999")));

                // The carousel's header is the date of the devotion shown, whichever load ends last.
                Phone.Start();
                // Waiting for the loop to settle lets the loads finish before the screen is drawn;
                // each swipe left then shows the day before.
                Phone.Loop.RunUntilIdle(300);
                Assert.Contains("== Tuesday - 03/25/2025 ==", new Screen().Draw());
                Assert.Contains("== Monday - 03/24/2025 ==", NavigationTests.Do("swipe left", "<carousel 2 of 20>"));
                Assert.Contains("== Sunday - 03/23/2025 ==", NavigationTests.Do("swipe left", "<carousel 3 of 20>"));
            }
            finally
            {
                ConfigValues.ServiceUrl = online;
            }
        }

        /// <summary>
        /// On a phone with nothing cached, what the service can't give shows the error alert and
        /// can be tried again: back from the empty carousel, the list's next page, the comments'
        /// next page, the audio.
        /// </summary>
        [Fact]
        public void WhatWasNeverReadFailsWithTheAlertAndCanBeTriedAgain()
        {
            var offline = "http://127.0.0.1:9";
            var folder = SQLiteHelper.Folder;
            // A service of its own, whose files stop with it (started off the main loop, which
            // nothing runs while this thread waits).
            var service = Server.Program.Build(0);
            Task.Run(() => service.StartAsync()).Wait();
            // The test switches ConfigValues.ServiceUrl between this address and the offline one
            // to make single calls fail or pass.
            var serviceUrl = service.Urls.First();
            try
            {
                // A database folder of its own starts with nothing cached. Signing in while online
                // saves the session there before the service goes offline.
                SQLiteHelper.Folder = Path.Combine(TestPhone.DataFolder, "new-phone");
                ConfigValues.ServiceUrl = serviceUrl;
                Data.Init();
                Service.SignIn("reader@brilatra.test", "reader");
                ConfigValues.ServiceUrl = offline;
                Phone.Start();
                var error = "** alert: " + T("exception_error_title") + " — " + T("exception_message");
                // The start's first load fails with the alert. Going back from the empty carousel
                // fails the same way, and answering that alert leaves the devotion list on screen.
                Assert.True(Phone.Loop.RunUntil(() => Phone.Alert != null));
                Do("answer " + T("exception_accept_button_text"));
                Do("back", error);
                Assert.Contains("== " + T("devotionallist_title") + " ==", Do("answer " + T("exception_accept_button_text")));

                ConfigValues.ServiceUrl = serviceUrl;
                Phone.Start();
                // Online, the first list page holds 20. An offline scroll fails, and the next
                // online scroll brings the list to 25.
                Phone.Loop.RunUntil(() => new Screen().Draw().Contains("I Shall Not Want"));
                Do("back", "<list of 20>");
                ConfigValues.ServiceUrl = offline;
                Do("scroll", error);
                Do("answer " + T("exception_accept_button_text"));
                ConfigValues.ServiceUrl = serviceUrl;
                Do("scroll", "<list of 25>");

                Do("select I Shall Not Want", "<list of 10>");
                ConfigValues.ServiceUrl = offline;
                Do("tap " + T("devotional_comments_showmore"), error);
                Do("answer " + T("exception_accept_button_text"));
                ConfigValues.ServiceUrl = serviceUrl;
                Do("tap " + T("devotional_comments_showmore"), "<list of 12>");

                // With the service stopped, the audio load fails. Once the alert is answered, the
                // play icon returns and no loading text remains.
                Task.Run(() => service.StopAsync()).Wait();
                Do("tap play", error);
                var shown = Do("answer " + T("exception_accept_button_text"));
                Assert.Contains("icon: play", shown);
                Assert.DoesNotContain("(loading…)", shown);
            }
            finally
            {
                // Later tests get the shared service and folder back. The second stop also ends
                // the service when an assertion threw before the first stop ran.
                ConfigValues.ServiceUrl = TestPhone.ServiceUrl;
                SQLiteHelper.Folder = folder;
                Data.Init();
                Task.Run(() => service.StopAsync()).Wait();
            }
        }

        [Fact]
        public void FromRemoteHoldsWithinARunOnly()
        {
            Service.Run(() => Data.GetDevotion("24"));
            // The flag is true for a devotion fetched in this run; after Data.Init the stored copy
            // still loads but reports false.
            Assert.NotNull(Data.CacheData.GetDevotion("24", out bool withinRun));
            Assert.True(withinRun);

            Data.Init();
            Assert.NotNull(Data.CacheData.GetDevotion("24", out bool nextRun));
            Assert.False(nextRun);
        }

        [Fact]
        public void UpdateDevotionChangesTheCommentCountInTheCachedLists()
        {
            // Adding one to the count read first keeps the check independent of the seed data.
            var count = Service.Run(() => Data.GetDevotions(1)).Find(d => d.Id == "23").CommentsCount;

            Assert.True(Service.Run(() => Data.UpdateCachedDevotion("23", count + 1)));
            Assert.Equal(count + 1, Service.Run(() => Data.GetDevotions(1)).Find(d => d.Id == "23").CommentsCount);
        }
    }
}
