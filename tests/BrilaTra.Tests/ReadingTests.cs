/*
 * Follows reader journeys through a devotion's page, settings, subscriptions, profile and contact,
 * sending commands through NavigationTests.Do. Service.Run reads back or undoes what the app
 * stored on the service. OpenFromMenu opens the side menu and taps an item, waiting for text the
 * target page shows. Links the app opens are checked in Phone.OpenedLinks.
 */
using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using BrilaTra.Library.Managers;
using BrilaTra.Library.Support;
using BrilaTra.Resources;
using PhoneHost;
using SilentiumApps.Xamarin.Base.Base;
using Xunit;
using static BrilaTra.Tests.NavigationTests;

namespace BrilaTra.Tests
{
    /// <summary>
    /// The reading screens with the service's data, as a reader uses them.
    /// </summary>
    public class ReadingTests
    {
        static string T(string key) => BaseSingleton<LocalizedResources>.Instance[key];

        static string OpenFromMenu(string item, string expect)
        {
            Do("tap button_menu.png", "-- menu --");
            // The menu is awaited first so the item is on screen when tapped.
            return Do("tap " + item, expect);
        }

        [Fact]
        public void ADevotionShowsItsTextsPopUpsCommentsAndAudio()
        {
            SignInOnScreen("login?email=reader@brilatra.test&password=reader", "I Shall Not Want");
            // A swipe moves the carousel to the second devotion, Monday 03/24/2025.
            var shown = Do("swipe", "<carousel 2 of 20>");
            Assert.Contains("== Monday - 03/24/2025 ==", shown);
            Assert.Contains("Joy in the Finding", shown);

            // The reading link opens a pop-up with the verse text, which is closed before the next
            // tap.
            Do("tap Read Luke 15:4-5", "15:4 What man of you, having an hundred sheep");
            Do("tap close_button");
            // The author line opens the author's pop-up with the biography.
            Do("tap Grace Lin IN Vancouver, Canada", "Gardener, writer and retreat leader.");
            Do("tap close_button");
            // The image credit opens the credits page, asserted below as credits/24.
            Do("tap Image: Mia Berg");
            // The blog posts come in after the page: the comment entry is numbered after them.
            shown = Do("select Lessons from a pruned rosebush");
            Assert.Contains(TestPhone.ServiceUrl + "/credits/24", Phone.OpenedLinks);
            // Selecting a blog post opens its author's link formatted with "5".
            Assert.Contains(string.Format(ConfigValues.BlogPostAuthor, "5"), Phone.OpenedLinks);

            // A unique comment, so the row awaited is this run's and not an earlier one.
            var comment = "Amen " + Guid.NewGuid().ToString("N");
            // Finds the index of the entry whose placeholder is the add-comment text.
            var entry = Regex.Match(shown, @"\[(\d+)\] entry: .*\(" + T("devotional_add_comment")).Groups[1].Value;
            Do("type " + entry + " " + comment);
            Do("tap " + T("devotional_add_comment_button"), "row: Rita Reader · " + comment);

            // Play and pause switch the audio icon each way.
            Do("tap play", "icon: pause");
            Do("tap pause", "icon: play");
        }

        [Fact]
        public void SettingsCheckTheNameAndSwitchToSpanishAndEmailNotifications()
        {
            SignInOnScreen("login?email=reader@brilatra.test&password=reader", "I Shall Not Want");
            Do("back", "<list of 20>");
            OpenFromMenu(T("menu_settings"), "picker: ph01");
            // Control 4 is the name. "john doe" is refused for its space, an emptied name is
            // refused as empty, and "rita" is kept.
            Do("type 4 john doe");
            Do("tap " + T("settings_savechanges_button_text"), T("settings_profilenamewhitespace_alert_message"));
            Do("answer " + T("exception_accept_button_text"));
            Do("type 4 ");
            Do("tap " + T("settings_savechanges_button_text"), T("settings_profilenameempty_alert_title"));
            Do("answer " + T("exception_accept_button_text"));
            Do("type 4 rita");
            try
            {
                // After picking ph02 in control 5 and turning on switch 7, the save confirmation
                // comes back in Spanish.
                Do("pick 5 ph02");
                Do("toggle 7", "switch: on");
                Do("tap " + T("settings_savechanges_button_text"), "Los cambios se han guardado.");
                // Switch 7 subscribed the reader to email notifications on the service.
                Assert.True(Service.Run(() => BaseSingleton<DataManager>.Instance.HasEmailNotification()));

                // Reintentar is the Spanish alert's button, and the menu and list then show in
                // Spanish.
                Do("answer Reintentar");
                Do("tap button_menu.png", "button: Devocionales");
                Do("tap Devocionales", "Aguas de Reposo");
            }
            finally
            {
                // Restores the name rita and English, and removes the email notification, so later
                // tests see the reader as before even when an assert failed.
                Service.Run(() => BaseSingleton<DataManager>.Instance.SaveProfileChanges(null, "rita", "en"));
                Service.Run(async () => { await BaseSingleton<DataManager>.Instance.DeleteEmailNotfication(); return true; });
            }
        }

        [Fact]
        public void ATrialReaderReadsThePlanAndTheStoreSellsNothing()
        {
            NewReaderOnScreen();
            Do("back", "<list of 20>");
            // A new reader's subscriptions page shows the trial text, formatted with 30 and 0.
            OpenFromMenu(T("menu_subscriptions"), string.Format(T("subscription_description_trial_text"), 30, 0));

            Do("tap " + T("subscription_price_month"));
            Assert.Null(Phone.Alert);
            // Tapping the monthly price raises no alert, and the purchase manager reports no
            // subscriptions (null).
            Assert.Null(Service.Run(() => BaseSingleton<PurchaseManager>.Instance.HasSubscriptions()));

            Do("tap " + T("subscription_termofuse"));
            Assert.Contains(ConfigValues.TermOfUseUrl, Phone.OpenedLinks);
        }

        [Fact]
        public void CancellingAWebSubscriptionOpensItsPageOnTheService()
        {
            SignInOnScreen("login?email=reader@brilatra.test&password=reader", "I Shall Not Want");
            Do("back", "<list of 20>");
            OpenFromMenu(T("menu_subscriptions"), T("subscription_button_cancel"));

            Do("tap " + T("subscription_button_cancel"));
            // Cancel opens the reader's subscription page on the service, and fetching that page
            // shows the Yearly plan.
            var page = TestPhone.ServiceUrl + "/profiles/1/subscriptions/1";
            Assert.Equal(page, Phone.OpenedLinks[^1]);
            using var client = new HttpClient();
            Assert.Contains("<h1>Yearly</h1>", client.GetStringAsync(page).Result);
        }

        [Fact]
        public void ProfileShowsTheReaderAndEditOpensSettings()
        {
            SignInOnScreen("login?email=reader@brilatra.test&password=reader", "I Shall Not Want");
            Do("back", "<list of 20>");
            var shown = OpenFromMenu(T("menu_profile"), "tap: rita " + T("profile_edit"));
            Assert.Contains(T("profile_subscriptions_label_text"), shown);
            Assert.Contains("Devotions for a year", shown);
            // Tapping the name on the profile opens settings.
            Assert.Contains("== " + T("settings_title_text") + " ==", Do("tap rita", "picker:"));
        }

        [Fact]
        public void ContactOpensHelpAndTheSupportMail()
        {
            SignInOnScreen("login?email=reader@brilatra.test&password=reader", "I Shall Not Want");
            Do("back", "<list of 20>");
            OpenFromMenu(T("menu_subscriptions"), T("subscription_message_contact"));
            Do("tap " + T("subscription_message_contact"), T("contact_faq_button_text"));
            Do("tap " + T("contact_faq_button_text"));
            Assert.Contains(ConfigValues.HelpUrl, Phone.OpenedLinks);
            Do("tap " + T("contact_supportemail_text"));
            // The support address is opened as a mailto link.
            Assert.Equal("mailto:" + T("contact_supportemail_text"), Phone.OpenedLinks[^1]);
        }
    }
}
