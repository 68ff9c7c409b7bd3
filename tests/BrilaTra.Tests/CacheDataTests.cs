using System;
using BrilaTra.Library.Managers;
using BrilaTra.Library.Support;
using BrilaTra.Pages;
using PhoneHost;
using Xunit;

namespace BrilaTra.Tests
{
    /// <summary>
    /// The session across restarts and the cache of what the service gave. A new run of the app
    /// is DataManager.Init, as each start calls it.
    /// </summary>
    public class CacheDataTests
    {
        static DataManager Data => Service.Data;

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
            Service.Run(() => Data.GetDevotions(1));
            Service.Run(() => Data.GetAuthor("25"));
            var online = ConfigValues.ServiceUrl;
            try
            {
                ConfigValues.ServiceUrl = "http://127.0.0.1:9";
                Data.Init();

                Assert.Equal(20, Service.Run(() => Data.GetDevotions(1)).Count);
                Assert.Equal("I Shall Not Want", Service.Run(() => Data.GetDevotion("25")).Title);
                Assert.Equal("Ruth Alvarez", Service.Run(() => Data.GetAuthor("25")).Name);
                Assert.ThrowsAny<Exception>(() => Service.Run(() => Data.GetDevotion("999")));

                // The carousel's header is the date of the devotion shown, whichever load ends last.
                Phone.Start();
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

        [Fact]
        public void FromRemoteHoldsWithinARunOnly()
        {
            Service.Run(() => Data.GetDevotion("24"));
            Assert.NotNull(Data.CacheData.GetDevotion("24", out bool withinRun));
            Assert.True(withinRun);

            Data.Init();
            Assert.NotNull(Data.CacheData.GetDevotion("24", out bool nextRun));
            Assert.False(nextRun);
        }

        [Fact]
        public void UpdateDevotionChangesTheCommentCountInTheCachedLists()
        {
            var count = Service.Run(() => Data.GetDevotions(1)).Find(d => d.Id == "23").CommentsCount;

            Assert.True(Service.Run(() => Data.UpdateCachedDevotion("23", count + 1)));
            Assert.Equal(count + 1, Service.Run(() => Data.GetDevotions(1)).Find(d => d.Id == "23").CommentsCount);
        }
    }
}
