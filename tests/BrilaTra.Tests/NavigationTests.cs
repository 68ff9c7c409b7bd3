/*
 * Holds the helpers the other test classes import statically (Do, SignInOnScreen and
 * NewReaderOnScreen) plus tests of sign-in, menu navigation, notifications and log out. All
 * commands go through one static Screen. Do runs a command on the phone thread, pumps the phone's
 * main loop until the drawing contains the expected text, lets it settle and returns the final
 * drawing. StartSignedOut re-initializes the phone, clears the session and sets English before
 * starting the app. Because of this, each sign-in begins on the login screen whatever an earlier
 * test left.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using BrilaTra.Library.Managers;
using BrilaTra.Library.Support;
using BrilaTra.Resources;
using BrilaTra.Support;
using PhoneHost;
using SilentiumApps.Xamarin.Base.Base;
using Xunit;

namespace BrilaTra.Tests
{
    /// <summary>
    /// The sign-in flow and navigation as a reader goes through them on the phone stand-in.
    /// </summary>
    public class NavigationTests
    {
        static string T(string key) => BaseSingleton<LocalizedResources>.Instance[key];

        /// <summary>
        /// A single Screen shared by every caller of Do, so ListTests, ReadingTests and these tests
        /// all read and act on the same drawing.
        /// </summary>
        static readonly Screen screen = new Screen();

        /// <summary>
        /// Runs a reader's command on the last drawn screen and draws it again once it shows what
        /// is expected (replies from the service come on other threads; a sign-in takes several).
        /// </summary>
        public static string Do(string command, string expect = null)
        {
            // The drawing from before the command goes into the failure message, showing what the
            // command was run against.
            var before = screen.Draw();
            string problem = null;
            // Screen.Run returns null when the command could be carried out, or a description of
            // why not.
            TestPhone.OnPhone(() => problem = screen.Run(command));
            Assert.True(problem == null, command + " on\n" + before);
            if (expect != null)
                Phone.Loop.RunUntil(() => screen.Draw().Contains(expect), 15000);
            // A short idle run lets work that follows the expected text finish, so the returned
            // drawing is settled.
            Phone.Loop.RunUntilIdle(200);
            var shown = screen.Draw();
            if (expect != null)
                Assert.Contains(expect, shown);
            return shown;
        }

        /// <summary>
        /// From the login screen through the sign-in or registration pop-up's web page.
        /// </summary>
        public static string SignInOnScreen(string page, string expect)
        {
            StartSignedOut();
            // The path picks the button: a page starting with "register" taps register, and any
            // other page taps email login.
            Do("tap " + T(page.StartsWith("register") ? "login_register_button_text" : "login_emaillogin_button_text"));
            // Loads the service page in the pop-up's web view, and the service's reply carries the
            // app through sign-in.
            return Do("web " + TestPhone.ServiceUrl + "/" + page, expect);
        }

        static void StartSignedOut()
        {
            TestPhone.Init();
            // Drains work queued before the session is cleared and the app restarts.
            Phone.Loop.RunUntilIdle(200);
            // The session must be null before Phone.Start so the app starts on the login screen.
            BaseSingleton<DataManager>.Instance.Session = null;
            BaseSingleton<DataManager>.Instance.ChangeAppLanguage("en-US");
            Phone.Start();
        }

        [Fact]
        public void ASubscribedReaderSignsInToTheCarouselWithTheListAsBack()
        {
            var shown = SignInOnScreen("login?email=reader@brilatra.test&password=reader", "I Shall Not Want");

            // The newest devotion, dated Tuesday 03/25/2025, opens first of twenty.
            Assert.Contains("<carousel 1 of 20>", shown);
            Assert.Contains("== Tuesday - 03/25/2025 ==", shown);

            shown = Do("back", "<list of 20>");
            Assert.Contains("== " + T("devotionallist_title") + " ==", shown);
        }

        [Fact]
        public void FacebookAccessSignsTheDeviceAccountInToTheCarousel()
        {
            StartSignedOut();
            Do("tap " + T("login_fblogin_button_text"), "<carousel 1 of 20>");
            // The account signed in by this button has user id 1.
            Assert.Equal(1, BaseSingleton<DataManager>.Instance.Session.UserId);
        }

        [Fact]
        public void AWrongCodeShowsTheFailureAndClosingThePopUpSignsNobodyIn()
        {
            StartSignedOut();
            Do("tap " + T("login_emaillogin_button_text"), "-- pop-up --");
            // The pop-up is sent straight to the redirect address with an invalid code. The
            // service's failure text is shown and no session is made.
            Do("web " + ConfigValues.RedirectUrl + "?code=wrong", "The sign-in code is not valid.");
            Assert.Null(BaseSingleton<DataManager>.Instance.Session);

            Do("answer " + T("exception_accept_button_text"));
            Do("tap " + T("login_emaillogin_button_text"), "-- pop-up --");
            // Closing the pop-up returns to the login buttons, still signed out.
            var shown = Do("tap close_button");
            Assert.DoesNotContain("-- pop-up --", shown);
            Assert.Contains("button: " + T("login_fblogin_button_text"), shown);
            Assert.Null(BaseSingleton<DataManager>.Instance.Session);
        }

        /// <summary>
        /// Registers a new reader on screen: the welcome pop-up, then the first profile, where the
        /// camera's picture is taken, a name with a space and a taken name are refused, then the
        /// main layout.
        /// </summary>
        public static void NewReaderOnScreen()
        {
            // A fresh Guid makes a new email each run, so registration always creates a new
            // account.
            SignInOnScreen($"register?email={Guid.NewGuid():N}@brilatra.test&password=p&first_name=New&last_name=Reader", T("welcome_page1_title"));

            Do("tap " + T("welcome_skip_button"), T("firstprofile_savechanges_button_text"));
            // Control 1 is the photo. Tapping it asks for the source, and the camera is chosen.
            Do("tap 1", T("first_profile_get_photo_camera"));
            Do("answer " + T("first_profile_get_photo_camera"));
            Do("type 2 new reader");
            // A name with a space is refused with the whitespace alert.
            Do("tap " + T("firstprofile_savechanges_button_text"), T("settings_profilenamewhitespace_alert_message"));
            Do("answer " + T("exception_accept_button_text"));
            Do("type 2 rita");
            // "rita" is the existing reader's profile name, so it is refused as taken.
            Do("tap " + T("firstprofile_savechanges_button_text"), T("settings_user_exist"));
            Do("answer " + T("exception_accept_button_text"));

            // A name with a random suffix is never taken, so saving continues to the carousel.
            Do("type 2 reader" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Do("tap " + T("firstprofile_savechanges_button_text"), "<carousel 1 of 20>");
        }

        [Fact]
        public void ANewReaderSeesTheWelcomeThenMakesAProfileWithThePhoto()
        {
            NewReaderOnScreen();
            Assert.True(BaseSingleton<DataManager>.Instance.HasProfile);

            var photo = Service.Run(() => BaseSingleton<DataManager>.Instance.GetProfile()).ProfileImage;
            using var client = new HttpClient();
            // The profile image URL must serve exactly the bytes of the picture.png the camera
            // returned.
            Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "picture.png")), client.GetByteArrayAsync(photo).Result);
        }

        [Fact]
        public void ALapsedReaderStartsOnSubscriptionsWithoutDevotionsInTheMenu()
        {
            // The lapsed reader reads in Spanish.
            var shown = SignInOnScreen("login?email=lapsed@brilatra.test&password=lapsed", "button: $1.99");
            Assert.Contains("== " + T("subscription_page_title") + " ==", shown);
            Assert.False(BaseSingleton<DataManager>.Instance.HasSubcriptions);

            shown = Do("tap button_menu.png", "-- menu --");
            Assert.Contains("button: " + T("menu_subscriptions"), shown);
            // Without a subscription the menu offers neither devotions nor bookmarks.
            Assert.DoesNotContain(T("menu_devotionals"), shown);
            Assert.DoesNotContain(T("menu_bookmarks"), shown);
        }

        [Fact]
        public void TheMenuOpensPagesAndBackGoesToThePageBefore()
        {
            SignInOnScreen("login?email=reader@brilatra.test&password=reader", "I Shall Not Want");
            Do("back", "<list of 20>");
            Do("tap button_menu.png", "-- menu --");

            var shown = Do("tap " + T("menu_bookmarks"), "== " + T("bookmarks_title_text") + " ==");
            Assert.DoesNotContain("-- menu --", shown);
            // Pages opened from the menu start fresh, with no back button and the menu closed.
            Assert.DoesNotContain("button_back.png", shown);

            Do("tap button_menu.png", "-- menu --");
            Do("tap " + T("menu_devotionals"), "<list of 20>");
            Do("select Kindness at Work", "<carousel 3 of 20>");
            // A devotion opened from the list does get a back button, which returns to the list.
            Do("tap button_back.png", "== " + T("devotionallist_title") + " ==");
        }

        [Fact]
        public void ANotificationOpensItsDevotionFirstWithTheListAsBack()
        {
            SignInOnScreen("login?email=reader@brilatra.test&password=reader", "I Shall Not Want");

            // Starts the app again with a devotion id, as a notification would, and waits for that
            // devotion's title.
            Phone.Start(new PageArgs { DevotionId = "21" });
            Phone.Loop.RunUntil(() => screen.Draw().Contains("Wings Like Eagles"), 15000);
            // The devotion is shown on its own rather than in the carousel.
            Assert.DoesNotContain("<carousel", screen.Draw());

            Do("back", "<list of 20>");
        }

        [Fact]
        public void ANotificationStartsALapsedReaderOnSubscriptions()
        {
            SignInOnScreen("login?email=lapsed@brilatra.test&password=lapsed", "button: $1.99");

            Phone.Start(new PageArgs { DevotionId = "27" });
            // The layout's header is blank until the first page is in.
            Phone.Loop.RunUntil(() => Regex.IsMatch(screen.Draw(), @"== \S"), 15000);
            // Even with a notification's devotion, the lapsed reader starts on subscriptions.
            Assert.Contains("== " + T("subscription_page_title") + " ==", screen.Draw());

            var shown = Do("tap button_menu.png", "-- menu --");
            // The lapsed reader's menu still offers no devotions.
            Assert.DoesNotContain(T("menu_devotionals"), shown);
        }

        [Fact]
        public void LogOutGoesToTheLoginPage()
        {
            SignInOnScreen("login?email=reader@brilatra.test&password=reader", "I Shall Not Want");
            Do("back", "<list of 20>");
            Do("tap button_menu.png", "-- menu --");
            Do("tap " + T("menu_settings"), T("settings_logout_button_text"));

            Do("tap " + T("settings_logout_button_text"), "button: " + T("login_fblogin_button_text"));
            // Logging out clears the session and returns to the login buttons.
            Assert.Null(BaseSingleton<DataManager>.Instance.Session);
        }
    }
}
