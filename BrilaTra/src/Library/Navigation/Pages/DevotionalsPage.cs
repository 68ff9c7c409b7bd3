/*
 * Devotional list page whose carousel and detail moves always push the target page with this list
 * as back target, whatever fromMenu says.
 */
using System;
using BrilaTra.Support;
using BrilaTra.Views;

namespace BrilaTra.Library.Navigation.Pages { 
	public class DevotionalsPage : BasePage { 
		public DevotionalsPage() : base() {
            this.CurrentView = ViewContainer.Instance.Devotionals;
		}

        public override void GoCarouselPage(PageArgs args = null, bool fromMenu = false)
        {
            // Each call gets a new carousel instance from PageContainer.
            this.Delegate.ChangePage(PageContainer.Instance.Carousel, args, this);
        }

        public override void GoDevotionalDetail(PageArgs args = null, bool fromMenu = false) {
            this.Delegate.ChangePage(PageContainer.Instance.DevotionalDetail, args, this);
        }
	} 
}
