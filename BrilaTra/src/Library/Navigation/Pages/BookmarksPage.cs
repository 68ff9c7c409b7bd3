/*
 * Bookmark list page; opening a bookmark detail always pushes it, ignoring fromMenu, with this
 * list as the page GoBack returns to.
 */
using System;
using SilentiumApps.Xamarin.Base.Base;
using BrilaTra.Support;

namespace BrilaTra.Library.Navigation.Pages
{
    public class BookmarksPage : BasePage {
        public BookmarksPage() : base() {
            this.CurrentView = ViewContainer.Instance.Bookmarks;
        }

        public override void GoBookmarkDetail(PageArgs args = null, bool fromMenu = false) {
            this.Delegate.ChangePage(PageContainer.Instance.BookmarkDetail, args, this);
        }
    }
}
