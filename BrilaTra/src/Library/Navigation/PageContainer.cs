/*
 * Singleton holding one shared instance of each page, except the carousel, which is built anew on
 * each read. Init must run before SetDelegate, which hands the navigation delegate to every page
 * Init built. Pages reach one another through PageContainer.Instance when navigating.
 */
using System;
using SilentiumApps.Xamarin.Base.Base;
using BrilaTra.Library.Navigation.Pages;

namespace BrilaTra.Library.Navigation
{
    public class PageContainer : BaseSingleton<PageContainer> {
        /// <summary>
        /// Kept so carousel pages created later get the same delegate.
        /// </summary>
        private INavigation Delegate;

        /* Pages */
        public DevotionalsPage Devotionals { get; set; }
        public DevotionalDetailPage DevotionalDetail { get; set; }
        public BookmarksPage Bookmarks { get; set; }
        public BookmarkDetailPage BookmarkDetail { get; set; }
        public SubscriptionsPage Subscriptions { get; set; }
        public ProfilePage Profile { get; set; }
        public SettingsPage Settings { get; set; }
        public ContactPage Contact { get; set; }
        /// <summary>
        /// Each read returns a new CarouselPage wired to the delegate stored at that moment, which
        /// is null before SetDelegate.
        /// </summary>
        public CarouselPage Carousel {
            get {
                CarouselPage c = new CarouselPage();
                c.SetDelegate(this.Delegate);
                return c;
            }
        }
		
        /* Construct */
        private PageContainer() {

        }

        /* Init */
        public void Init() {
            // Calling Init again replaces every page, dropping their back links and delegates
            // until SetDelegate runs again.
            this.Contact = new ContactPage();
            this.Devotionals = new DevotionalsPage();                              
            this.DevotionalDetail = new DevotionalDetailPage();                    
            this.Bookmarks = new BookmarksPage();                                  
            this.BookmarkDetail = new BookmarkDetailPage();                        
            this.Subscriptions = new SubscriptionsPage();                          
            this.Profile = new ProfilePage();                                      
            this.Settings = new SettingsPage();
        }

        /* Delegate NavigationManager */
        public void SetDelegate(INavigation _delegate) {
            this.Delegate = _delegate;

            // Each page property is dereferenced, so calling this before Init throws on the first
            // null page.
            BookmarkDetail.SetDelegate(_delegate);                  
            Contact.SetDelegate(_delegate);                         
            Devotionals.SetDelegate(_delegate);                     
            DevotionalDetail.SetDelegate(_delegate);                
            Bookmarks.SetDelegate(_delegate);                       
            Subscriptions.SetDelegate(_delegate);                   
            Profile.SetDelegate(_delegate);                         
            Settings.SetDelegate(_delegate);
            Carousel.SetDelegate(_delegate);
        }
    }
}
