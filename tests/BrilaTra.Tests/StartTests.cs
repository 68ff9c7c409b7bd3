/*
 * Starts the app with no session and checks the login screen. It then makes the start fail by
 * pointing SQLiteHelper.Folder below an ordinary file, and checks the error alert's Retry and
 * Exits answers. StartWithoutSession re-initializes the phone, clears the session, starts the app
 * and returns the first drawing. The folder setting is static, so the failing test restores it in
 * finally for later tests.
 */
using System.IO;
using BrilaTra.Library.Managers;
using BrilaTra.Resources;
using PhoneHost;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.DataAccess;
using Xunit;

namespace BrilaTra.Tests
{
    public class StartTests
    {
        static string T(string key) => BaseSingleton<LocalizedResources>.Instance[key];

        static string StartWithoutSession()
        {
            TestPhone.Init();
            BaseSingleton<DataManager>.Instance.Session = null;
            Phone.Start();
            return new Screen().Draw();
        }

        [Fact]
        public void WithoutSessionTheLoginScreenShowsItsTextsAndThreeButtons()
        {
            var screen = StartWithoutSession();

            Assert.Contains(T("login_appexplanation_label_text"), screen);
            Assert.Contains("button: " + T("login_register_button_text"), screen);
            Assert.Contains("button: " + T("login_emaillogin_button_text"), screen);
            Assert.Contains("button: " + T("login_fblogin_button_text"), screen);
            // The Apple sign-in button is not shown.
            Assert.DoesNotContain(T("login_applelogin_button_text"), screen);
        }

        [Fact]
        public void AStartThatThrowsOffersRetryWhichStartsAgainAndExitWhichCloses()
        {
            StartWithoutSession();
            var dataFolder = SQLiteHelper.Folder;
            // A data folder that can't be made: the start fails opening the database.
            var blocker = Path.Combine(TestPhone.DataFolder, "blocker");
            File.WriteAllText(blocker, "");
            SQLiteHelper.Folder = Path.Combine(blocker, "data");
            try
            {
                Phone.Start();
                var screen = new Screen();
                // Opening the database fails, and the start shows an error alert.
                Assert.Contains("** alert: Error Message", screen.Draw());

                // The folder is restored before Retry, so the second start succeeds.
                SQLiteHelper.Folder = dataFolder;
                Assert.Null(screen.Run("answer Retry"));
                Phone.Loop.RunUntilIdle(100);

                Assert.Null(Phone.Alert);
                // Retry leaves no alert and reaches the login screen.
                Assert.Contains("button: " + T("login_fblogin_button_text"), screen.Draw());

                SQLiteHelper.Folder = Path.Combine(blocker, "data");
                Phone.Start();
                // Commands act on the last drawing, so the new alert is drawn before answering it.
                screen.Draw();
                Assert.Null(screen.Run("answer Exits"));
                Phone.Loop.RunUntilIdle(100);
                // Exits closes the phone app.
                Assert.True(Phone.Closed);
            }
            finally
            {
                SQLiteHelper.Folder = dataFolder;
            }
        }
    }
}
