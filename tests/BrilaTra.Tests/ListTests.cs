/*
 * Drives the devotions list, its search, bookmarking and the bookmarks pages by sending reader
 * commands through NavigationTests.Do. Each test checks the drawn screen text and, through
 * Service.Run, what DataManager holds afterwards. OpenList signs the reader in on screen and goes
 * back from the carousel to the first page of twenty devotions. OpenBookmarks builds on it: it
 * wipes the reader's bookmarks on the service, saves fresh ones and opens the bookmarks page from
 * the menu. Bookmarks live on the service, so each bookmark test clears them first to keep exact
 * counts such as a Single() read-back valid.
 */
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using BrilaTra.Library.Managers;
using BrilaTra.Library.Navigation;
using BrilaTra.Models;
using BrilaTra.Resources;
using SilentiumApps.Xamarin.Base.Base;
using Xamarin.Forms;
using Xunit;
using static BrilaTra.Tests.NavigationTests;

namespace BrilaTra.Tests
{
    /// <summary>
    /// The devotions list, bookmarking a devotion, the bookmarks list and a bookmark's detail, as a
    /// reader runs them on the phone stand-in.
    /// </summary>
    public class ListTests
    {
        /// <summary>
        /// Resolves a key through the app's localized resources, so commands and expectations
        /// follow whatever language the app is in.
        /// </summary>
        static string T(string key) => BaseSingleton<LocalizedResources>.Instance[key];

        static DataManager Data => Service.Data;

        static void OpenList()
        {
            // A successful sign-in lands on the carousel at the first devotion, whose title is the
            // text awaited here.
            SignInOnScreen("login?email=reader@brilatra.test&password=reader", "I Shall Not Want");
            // Back from the carousel shows the list with its first page of twenty devotions
            // loaded.
            Do("back", "<list of 20>");
        }

        static void ClearBookmarks()
        {
            // Reads the bookmarks once, then deletes each returned one in its own call on the
            // phone's loop. An empty result leaves nothing to do.
            foreach (var bookmark in Service.Run(() => Data.GetBookmarks()))
                Service.Run(() => Data.DeleteBookmarks(bookmark.Id));
        }

        /// <summary>
        /// The reader's bookmarks become one for each devotion given, then the bookmarks page opens.
        /// </summary>
        static string OpenBookmarks(params string[] devotionIds)
        {
            OpenList();
            ClearBookmarks();
            foreach (var id in devotionIds)
                Service.Run(() => Data.SaveBookmark(new BookmarkModel { DevotionId = id, Note = "note " + id }));
            Do("tap button_menu.png", "-- menu --");
            // The bookmarks page shows fifteen rows per page, so the awaited count is capped:
            // sixteen ids give "<list of 15>", and one id gives "<list of 1>".
            return Do("tap " + T("menu_bookmarks"), $"<list of {System.Math.Min(devotionIds.Length, 15)}>");
        }

        /// <summary>
        /// Pulls the bracketed index the screen prints before a control of the given kind. For
        /// example, "[3] editor:" yields "3", which then addresses that control in a "type"
        /// command. With no match it returns an empty string.
        /// </summary>
        static string Number(string shown, string kind) => Regex.Match(shown, $@"\[(\d+)\] {kind}:").Groups[1].Value;

        [Fact]
        public void TheListLoadsEachPageToTheLastAndAsksForNoMore()
        {
            OpenList();
            // Text typed in the search box and not searched leaves the list's paging as it is.
            Do("tap search_icon.png", "(" + T("devotional_search") + ")");
            // Control 5 is the search box here. The text is typed but no search is run.
            Do("type 5 shepherd");

            // The first scroll brings the second page, taking the list from 20 to 25 rows.
            Do("scroll", "<list of 25>");
            // A further scroll must not grow the list past 25.
            var shown = Do("scroll");

            Assert.Contains("<list of 25>", shown);
            // Only two pages were ever requested, so the extra scroll asked for no third page.
            Assert.Equal(2, Data.GetDevotionalsCountPage());
            // There is also no cached English page 3, so no third page was fetched behind the
            // scenes.
            Assert.Null(Data.CacheData.GetDevotions("en", 3, out _));
        }

        [Fact]
        public void APickOnTheSecondPageOpensTheCarouselAtItAndBackScrollsToIt()
        {
            OpenList();
            Do("scroll", "<list of 25>");
            // The list's renderer takes its scrolls once it is on the platform.
            var list = ViewContainer.Instance.Devotionals.FindByName<ListView>("devotionalList");
            // The property is not public, so it is set through reflection. Once it is set,
            // ScrollTo raises ScrollToRequested immediately and the handler below can see it.
            typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(list, true);
            object scrolledTo = null;
            // Records the item the list is asked to scroll to, to compare after going back.
            list.ScrollToRequested += (s, e) => scrolledTo = ((ITemplatedItemsListScrollToRequestedEventArgs)e).Item;

            // Rooted comes from the second page. The carousel opens on it as item 23 of all 25
            // loaded devotions.
            var shown = Do("select Rooted", "== Monday - 03/03/2025 ==");
            Assert.Contains("<carousel 23 of 25>", shown);

            Do("back", "<list of 25>");
            Assert.Equal("Rooted", ((DevotionModel)scrolledTo).Title);
        }

        [Fact]
        public void SearchShowsTheMatchesInTheirOwnPagesAndClosingBringsTheListBack()
        {
            OpenList();
            Do("tap search_icon.png", "(" + T("devotional_search") + ")");
            Do("type 5 shepherd");
            // The search for "shepherd" replaces the list with its seven matches.
            Do("tap " + T("search_text"), "<list of 7>");

            // An emptied box searches nothing; the matches keep their own paging and order.
            Do("type 5 ");
            // Searching with an emptied box leaves the seven matches in place.
            Do("tap " + T("search_text"));
            Assert.Contains("<list of 7>", Do("scroll"));
            // Still Waters is the fifth match, so the carousel holds only the matches.
            Do("select Still Waters", "<carousel 5 of 7>");
            Do("back", "<list of 7>");

            // The list opened from the menu has its search closed.
            Do("tap button_menu.png", "-- menu --");
            // Leaving for the bookmarks page and coming back through the menu rebuilds the list.
            Do("tap " + T("menu_bookmarks"), "== " + T("bookmarks_title_text") + " ==");
            Do("tap button_menu.png", "-- menu --");
            Assert.DoesNotContain("(" + T("devotional_search") + ")", Do("tap " + T("menu_devotionals"), "<list of 20>"));

            Do("tap search_icon.png", "(" + T("devotional_search") + ")");
            Do("type 5 the");
            // The search for "the" shows a first page of twenty matches, including Worry Turned to
            // Prayer.
            Assert.Contains("<list of 20>", Do("tap " + T("search_text"), "row: Worry Turned to Prayer"));
            // The matches page like the full list: a second page brings them to 24, and the next
            // scroll asks for nothing more.
            Do("scroll", "<list of 24>");
            Do("scroll");
            // No third page of "the" matches is cached, confirming no request was made for it.
            Assert.Null(Data.CacheData.GetFilterDevotions("en", 3, "the", out _));
            // Closing the search hides the box and restores the plain first page of twenty.
            Assert.DoesNotContain("(" + T("devotional_search") + ")", Do("tap close_button", "<list of 20>"));
        }

        [Fact]
        public void ABookmarkSavedFromTheDetailShowsAsSavedAndASecondTryIsRefused()
        {
            // Signs in on the service first so the bookmark calls in ClearBookmarks are made as
            // this reader before the on-screen sign-in.
            Service.SignIn("reader@brilatra.test", "reader");
            ClearBookmarks();
            var shown = SignInOnScreen("login?email=reader@brilatra.test&password=reader", "I Shall Not Want");
            // With no bookmarks, the first devotion shows the unsaved bookmark icon.
            Assert.DoesNotContain("bookmark_on", shown);

            shown = Do("tap bookmark", T("bookmark_popup_title_text"));
            // The note is typed into whichever control the pop-up numbers as its editor.
            Do($"type {Number(shown, "editor")} enough today");
            Do("tap " + T("bookmark_popup_button_text"), "icon: bookmark_on");
            // Dismisses the confirmation alert before the service is queried.
            Do("answer " + T("exception_accept_button_text"));
            // Single() also asserts that exactly one bookmark exists.
            Assert.Equal("enough today", Service.Run(() => Data.GetBookmarks()).Single().Note);

            // A second tap is refused with the already-saved message instead of adding a
            // duplicate.
            Do("tap bookmark_on", T("bookmark_already_saved_text"));
        }

        [Fact]
        public void BookmarksComeFifteenAtATimeAndADeleteBeforeScrollingLeavesOnlyTheRest()
        {
            // Sixteen bookmarks are made, with devotion 3 skipped. Enough for Today, devotion 1's
            // bookmark, is not on the first page of fifteen.
            var shown = OpenBookmarks("1", "2", "4", "5", "6", "7", "8", "9", "10", "11", "12", "13", "14", "15", "16", "17");
            Assert.DoesNotContain("Enough for Today", shown);

            // One row is deleted from the page: the screen drops to 14 rows, and the service keeps
            // 15 of the 16 bookmarks.
            Do("tap " + T("bookmark_delete_button"), "<list of 14>");
            Assert.Equal(15, Service.Run(() => Data.GetBookmarks()).Count);
            // The next page adds only the one remaining bookmark, giving 15 rows with Enough for
            // Today among them.
            shown = Do("scroll", "<list of 15>");
            Assert.Contains("row: Enough for Today", shown);
            Assert.DoesNotContain("Paths of Righteousness", Do("scroll"));

            // Its detail shows the note saved for devotion 1.
            Do("select Enough for Today", "note 1");
        }

        [Fact]
        public void DeletingTheLastBookmarkShowsTheEmptyState()
        {
            OpenBookmarks("12");

            // The last delete leaves an empty list and shows the empty-state text.
            Assert.Contains("<list of 0>", Do("tap " + T("bookmark_delete_button"), T("bookmarks_emptydata")));
        }

        [Fact]
        public void ABookmarkNoteIsEditedOnTheServiceAndReadOpensItsDevotionWithTheDetailAsBack()
        {
            OpenBookmarks("16");
            // Carried Home is devotion 16, so its detail shows "note 16".
            var shown = Do("select Carried Home", "note 16");
            // The detail shows the bookmark's date as formatted from the service's data.
            Assert.Contains(Service.Run(() => Data.GetBookmarks()).Single().FormattedDate, shown);
            // The devotion's own date is shown as month-day-year after FROM.
            Assert.Contains("FROM 03-16-2025", shown);

            shown = Do("tap " + T("bookmarkdetail_button_text"), T("bookmark_popup_title_text"));
            Do($"type {Number(shown, "editor")} carried home");
            // Saving the edited note shows the update message, then the alert is dismissed.
            Do("tap " + T("bookmark_popup_button_text"), T("bookmarkdetail_updatemessage_text"));
            Do("answer " + T("exception_accept_button_text"));
            Assert.Equal("carried home", Service.Run(() => Data.GetBookmarks()).Single().Note);
            Do("back", "<list of 1>");
            // Reopening the bookmark from the list shows the note read back after the edit.
            Do("select Carried Home", "carried home");

            // The date label opens the bookmarked devotion. Back returns to the bookmark detail,
            // not the list.
            Do("tap " + T("bookmarkdetail_devotiondate_label_text"), "== Sunday - 03/16/2025 ==");
            Do("back", "carried home");
        }
    }
}
