/*
 * Keeps one view object for each of nine screens in a singleton, and Init builds all of them
 * together.
 */
using SilentiumApps.Xamarin.Base.Base;
using BrilaTra.Models;
using BrilaTra.Views;
using Xamarin.Forms;

namespace BrilaTra.Library.Navigation { 
    /// <summary>
    /// A singleton with one view per screen, shared by the page that shows it.
    /// </summary>
    public class ViewContainer : BaseSingleton<ViewContainer> { 
        public DevotionalsView Devotionals { get; set; }  
        public DevotionalDetailView DevotionalDetail { get; set; }
        public BookmarksView Bookmarks { get; set; }  
        public BookmarkDetailView BookmarkDetail { get; set; }
        public SubscriptionsView Subscriptions { get; set; }  
        public ProfileView Profile { get; set; }  
        public SettingsView Settings { get; set; }  
        public ContactView Contact { get; set; }
        public DevotionalCarouselView CarouselView {get; set;}
         
        /// <summary>
        /// Being private, the constructor stops code outside the class from creating further
        /// instances with new.
        /// </summary>
        private ViewContainer() {

        }

        /// <summary>
        /// This must run before PageContainer.Init, whose page constructors read these properties.
        /// </summary>
        public void Init() {
            // Until Init runs, every property is null; calling it again replaces all nine views
            // with new instances, so anything still holding an old view keeps the old one.
            this.Contact = new ContactView();
            this.Devotionals = new DevotionalsView();                              
            // Unlike the other views, the detail view is built with a null argument.
            this.DevotionalDetail = new DevotionalDetailView(null);                    
            this.Bookmarks = new BookmarksView();                                  
            this.BookmarkDetail = new BookmarkDetailView();                        
            this.Subscriptions = new SubscriptionsView();                          
            this.Profile = new ProfileView();                                      
            this.Settings = new SettingsView();
			this.CarouselView = new DevotionalCarouselView();
        } 
    } 
}
