/*
 * Base class for app pages that hold a current content view and a back link, and turn Go* requests
 * into calls on an INavigation delegate. Each Go* method passes a page taken from
 * PageContainer.Instance to Action, unless a subclass overrides it to push that page with itself
 * as the back target. Pages only record state, while the delegate announces page and view changes,
 * so SetDelegate must be called before any navigating method. Back navigation follows the From
 * chain one link per GoBack.
 */
using System;
using System.Collections.Generic;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Controls;
using BrilaTra.Support;

namespace BrilaTra.Library.Navigation { 
    public abstract class BasePage { 
        /// <summary>
        /// Receives page and view change requests; it is null until SetDelegate runs, and every
        /// navigating method dereferences it.
        /// </summary>
        protected INavigation Delegate { get; set; } 

        /// <summary>
        /// Index into Views of the shown view; it starts at 0, so SetView(0) on a fresh page
        /// returns early without touching CurrentView.
        /// </summary>
        protected int ViewId { get; set; } 
        protected Xamarin.Forms.ContentView CurrentView { get; set; } 
        protected List<ViewItem> Views { get; set; }
		
        /// <summary>
        /// Page that GoBack returns to; HasBack is true while it is set.
        /// </summary>
        public BasePage From { get; set; } 
        
        public PageArgs Args { get; set; }

        protected BasePage() {
            this.Views = new List<ViewItem>();
        }
 
        public bool HasBack { 
            get { return this.From != null; } 
        }

        public void SetDelegate(INavigation _delegate) {
            this.Delegate = _delegate;
        }

        public Xamarin.Forms.ContentView GetView() {
            if(this.CurrentView != null) {
                return this.CurrentView;
            }

            return null;
        }

        public int GetViewId() {
            return this.ViewId;
        }

        public List<ViewItem> GetViewList() {
            return this.Views;
        }

        /// <summary>
        /// Nothing happens for an empty Views list or an index not below Count, and re-selecting
        /// the current index raises no event. Otherwise it swaps CurrentView, records the index and
        /// asks the delegate to announce the view change.
        /// </summary>
        public virtual void SetView(int index) {
            if(this.Views != null && this.Views.Count > 0 && index < this.Views.Count) {
                if(this.ViewId == index) {
                    return;
                }
                this.CurrentView = this.Views[index].View;
                this.ViewId = index;

                this.Delegate.ChangeView(this);
            }
        }

        public virtual void GoBack(PageArgs args) {
            if(this.From != null) {
                // This page's From becomes the next back target; if that is null,
                // NavigationManager.ChangePage keeps the back link From already had.
                this.Delegate.ChangePage(this.From, args, this.From.From, true);
            }
        }
        
        public virtual void GoDevotionals(PageArgs args = null, bool fromMenu = false) {
            this.Action(fromMenu, PageContainer.Instance.Devotionals, args);
        }

        public virtual void GoDevotionalDetail(PageArgs args = null, bool fromMenu = false) {
            this.Action(fromMenu, PageContainer.Instance.DevotionalDetail, args);
        }

        public virtual void GoBookmarks(PageArgs args = null, bool fromMenu = false) {
            this.Action(fromMenu, PageContainer.Instance.Bookmarks, args);
        }

        public virtual void GoBookmarkDetail(PageArgs args = null, bool fromMenu = false) {
            this.Action(fromMenu, PageContainer.Instance.BookmarkDetail, args);
        }

        public virtual void GoSubscriptions(PageArgs args = null, bool fromMenu = false) {
            this.Action(fromMenu, PageContainer.Instance.Subscriptions, args);
        }

        public virtual void GoProfile(PageArgs args = null, bool fromMenu = false) {
            this.Action(fromMenu, PageContainer.Instance.Profile, args);
        }

        public virtual void GoSettings(PageArgs args = null, bool fromMenu = false) {
            this.Action(fromMenu, PageContainer.Instance.Settings, args);
        }

        public virtual void GoContact(PageArgs args = null, bool fromMenu = false) {
            this.Action(fromMenu, PageContainer.Instance.Contact, args);
        }

        public virtual void GoCarouselPage(PageArgs args = null, bool fromMenu = false) {
            this.Action(fromMenu, PageContainer.Instance.Carousel, args);
        }
        
        /// <summary>
        /// With fromMenu set and a target of another type, the target is shown with no explicit
        /// back page, so it keeps whatever From it had. Otherwise no page change happens: non-null
        /// args only switch this page to Views[args.InternalId] when that differs from ViewId.
        /// </summary>
        private void Action(bool fromMenu, BasePage page, PageArgs args = null) {
            if(fromMenu && page.GetType() != this.GetType()) {
                this.Delegate.ChangePage(page, args);
                return;
            }

            if(args != null) {
                if(this.ViewId != args.InternalId) {
                    if(this.Views != null && this.Views.Count > 0) {
                        // An InternalId outside Views makes the indexer throw before any field
                        // changes, and the catch discards it.
                        try {
							this.CurrentView = this.Views[args.InternalId].View;
							this.ViewId = args.InternalId;
							this.Delegate.ChangeView(this);
						} catch {
						}
                    }
                }
            }
        }
    }
}
