using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using BrilaTra.Library.Managers;
using BrilaTra.Library.Support;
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
        public void ARefusedCallReachesTheCallerWithTheServiceMessage()
        {
            var refused = Assert.Throws<ServerException>(() => Service.Run(() => Data.Login("no-such-code")));

            Assert.Equal("The sign-in code is not valid. Sign in again.", refused.Message);
        }

        [Fact]
        public void CommentsComeInPages()
        {
            Assert.Equal(10, Service.Run(() => Data.GetComments("25", 1)).Count);
            Assert.Equal(2, Service.Run(() => Data.GetComments("25", 2)).Count);
        }

        [Fact]
        public void NotificationChannelsAreSubscribedAndUnsubscribed()
        {
            Service.Run(async () => { await Data.CreateMobilePushNotfication(); return 0; });
            Assert.True(Service.Run(() => Data.HasMobileNotification()));

            Service.Run(async () => { await Data.DeleteMobilePushNotfication(); return 0; });
            Assert.False(Service.Run(() => Data.HasMobileNotification()));
        }

        [Fact]
        public void AnErrorIsWrittenToTheRemoteLog()
        {
            var error = "test error " + Guid.NewGuid();
            Data.AddError("RemoteDataTests", error);

            using var client = new HttpClient();
            Assert.True(Phone.Loop.RunUntil(() => client.GetStringAsync(TestPhone.ServiceUrl + "/firebase/errors.json").Result.Contains(error)));
        }

        /// <summary>
        /// Signing in writes an event to the log on its way; with the log unreachable the reader
        /// still reaches the carousel, and no write fails on the main loop (a phone would close
        /// the app).
        /// </summary>
        [Fact]
        public void WithTheLogUnreachableEventsAndErrorsFailNothing()
        {
            var online = ConfigValues.FirebaseUrl;
            var console = Console.Error;
            var printed = new StringWriter();
            try
            {
                ConfigValues.FirebaseUrl = "http://127.0.0.1:9/firebase";
                Console.SetError(printed);
                NavigationTests.SignInOnScreen("login?email=reader@brilatra.test&password=reader", "I Shall Not Want");
                TestPhone.OnPhone(() => Data.AddError("RemoteDataTests", "unreachable"));
                Phone.Loop.RunUntilIdle(500);
            }
            finally
            {
                Console.SetError(console);
                ConfigValues.FirebaseUrl = online;
            }
            Assert.DoesNotContain("app error", printed.ToString());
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
            var redirect = client.GetAsync($"{ConfigValues.ServiceUrl}/login?email={email}&password={password}").Result.Headers.Location.ToString();
            Assert.True(Run(() => Data.Login(redirect.Substring(26))));
        }
    }
}
