/*
 * Implements INavigation by holding the current page and turning navigation requests into events
 * for the UI. Init fills the page and view singletons, wires this manager into every page, then
 * opens a first page. Public Go* and view calls forward to the current page, whose overridable
 * methods decide whether to call back into ChangePage or ChangeView. ChangePage replaces the
 * current page, applies arguments and raises OnMultiView, then OnSetBackButtonVisibility, then
 * OnPageChange or OnPageChangeFromBack.
 */
using System;
using BrilaTra.Library.Navigation.Pages;
using BrilaTra.Support;

namespace BrilaTra.Library.Navigation { 
    public class NavigationManager : INavigation {
        /// <summary>
        /// Null until Init, so every API method below needs Init to have run first.
        /// </summary>
        private BasePage CurrentPage;

        public event EventHandler OnPageChange;
        public event EventHandler OnPageChangeFromBack;
        public event EventHandler OnViewChange;
        public event EventHandler OnSetBackButtonVisibility;
        public event EventHandler OnMultiView;

        public NavigationManager() {}

        /// <summary>
        /// From a notification it opens the devotional detail with Devotionals as its back page;
        /// otherwise subscribers get the carousel, also backed by Devotionals, and others get the
        /// subscriptions page with no back page.
        /// </summary>
        public void Init(bool hasSuscription, bool fromNotification, PageArgs args) {
            // prepare singleton
            ViewContainer.Instance.Init();
            // Page constructors copy views from ViewContainer.Instance, so that container is
            // initialised first; SetDelegate below needs the pages this call creates.
            PageContainer.Instance.Init();
            
            // delegate
            PageContainer.Instance.SetDelegate(this);

            // first page
            if (!fromNotification) {
                if(hasSuscription) {
                    // Carousel yields a new page on each read, so the instance stored here is the
                    // same one passed to ChangePage.
                    this.CurrentPage = PageContainer.Instance.Carousel;
                    this.ChangePage(this.CurrentPage, args, PageContainer.Instance.Devotionals, false);
                } else {
                    this.CurrentPage = PageContainer.Instance.Subscriptions;
                    this.ChangePage(this.CurrentPage, args, null, false);
                }
            } else {
                this.CurrentPage = PageContainer.Instance.DevotionalDetail;
                this.ChangePage(this.CurrentPage, args, PageContainer.Instance.Devotionals, false);
            }
        }

        public void ChangePage(BasePage newPage, PageArgs args = null, BasePage fromPage = null, bool fromBack = false) {
            this.CurrentPage = newPage;
            // Pages are shared instances, so with no fromPage a page keeps its earlier back link.
            // Example: back from DevotionalDetail calls ChangePage(Devotionals, args,
            // Devotionals.From, true); a null Devotionals.From stays null and the back button is
            // hidden.
            this.CurrentPage.From = fromPage != null ? fromPage : newPage.From;
            
            if(args != null) {
                this.CurrentPage.Args = args;
                // This may raise OnViewChange through ChangeView before the events below.
                this.CurrentPage.SetView(args.InternalId);
            }

            this.OnMultiView?.Invoke(this.CurrentPage, EventArgs.Empty);
            // The sender is a boxed bool: true when the page has a back target, given by this
            // call or kept from before.
            this.OnSetBackButtonVisibility?.Invoke(this.CurrentPage.HasBack, EventArgs.Empty);
            
            if(!fromBack) {
                this.OnPageChange?.Invoke(this.CurrentPage, EventArgs.Empty);
            } else {
                this.OnPageChangeFromBack?.Invoke(this.CurrentPage, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Pages call this after swapping their view; the sender is that page.
        /// </summary>
        public void ChangeView(BasePage newPage) {
            this.OnViewChange?.Invoke(newPage, EventArgs.Empty);
        }

        /* API */
        public int GetViewId() {
            return this.CurrentPage.GetViewId();
        }
        
        public Xamarin.Forms.ContentView GetView() {
            return this.CurrentPage.GetView();
        }

        public System.Collections.Generic.List<SilentiumApps.Xamarin.Base.Controls.ViewItem> GetListView() {
            return this.CurrentPage.GetViewList();
        }

        public void SetView(int index) {
            this.CurrentPage.SetView(index);
        }

        public void GoBack(PageArgs args) {
            this.CurrentPage.GoBack(args);
        }

        public void GoDevotionalsPage(PageArgs args, bool fromMenu = false) {
            this.CurrentPage.GoDevotionals(args, fromMenu);
        }

        public void GoDevotionalDetailPage(PageArgs args, bool fromMenu = false) {
            this.CurrentPage.GoDevotionalDetail(args, fromMenu);
        }

        public void GoBookmarksPage(PageArgs args, bool fromMenu = false) {
            this.CurrentPage.GoBookmarks(args, fromMenu);
        }

        public void GoBookmarkDetailPage(PageArgs args, bool fromMenu = false) {
            this.CurrentPage.GoBookmarkDetail(args, fromMenu);
        }

        public void GoSubscriptionsPage(PageArgs args, bool fromMenu = false) {
            this.CurrentPage.GoSubscriptions(args, fromMenu);
        }
        
        public void GoProfilePage(PageArgs args, bool fromMenu = false) {
            this.CurrentPage.GoProfile(args, fromMenu);
        }

        public void GoSettingsPage(PageArgs args, bool fromMenu = false) {
            this.CurrentPage.GoSettings(args, fromMenu);
        }

        public void GoContactPage(PageArgs args, bool fromMenu) {
            this.CurrentPage.GoContact(args, fromMenu);
        }

        public void GoCarousel(PageArgs args, bool fromMenu) {
            this.CurrentPage.GoCarouselPage(args, fromMenu);
        }

	}
}
