/*
 * Bookmark detail page; moving to the devotional detail always pushes that page with this one as
 * its back target.
 */
using System;
using SilentiumApps.Xamarin.Base.Base;
using BrilaTra.Support;

namespace BrilaTra.Library.Navigation.Pages
{
    public class BookmarkDetailPage : BasePage {
        public BookmarkDetailPage() : base() {
            this.CurrentView = ViewContainer.Instance.BookmarkDetail;
        }

        public override void GoDevotionalDetail(PageArgs args = null, bool fromMenu = false) {
            this.Delegate.ChangePage(PageContainer.Instance.DevotionalDetail, args, this);
        }
    }
}
