/*
 * Subscriptions page that pushes the contact page with itself as back target.
 */
using System;
using SilentiumApps.Xamarin.Base.Base;
using BrilaTra.Support;

namespace BrilaTra.Library.Navigation.Pages { 
	public class SubscriptionsPage : BasePage { 
		public SubscriptionsPage() : base() {
            this.CurrentView = ViewContainer.Instance.Subscriptions;
		}

        public override void GoCarouselPage(PageArgs args = null, bool fromMenu = false)
        {
            // The back target is Devotionals, not this page, so leaving the carousel goes to the
            // devotional list instead of subscriptions.
            this.Delegate.ChangePage(PageContainer.Instance.Carousel, args, PageContainer.Instance.Devotionals);
        }

        public override void GoContact(PageArgs args = null, bool fromMenu = false) {
            this.Delegate.ChangePage(PageContainer.Instance.Contact, args, this);
        }
    }
}
