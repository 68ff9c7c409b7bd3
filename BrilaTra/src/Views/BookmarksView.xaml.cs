/*
 * Shows the bookmarks list with its own BookmarksViewModel, and passes each delete menu item's
 * bookmark to that view model for removal.
 */
using System;
using BrilaTra.Models;
using BrilaTra.ViewModels.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrilaTra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookmarksView : ContentView
    {
        public BookmarksView()
        {
            BindingContext = new BookmarksViewModel();
            InitializeComponent();
        }

        void MenuItem_Deleted_Clicked(object sender, EventArgs e)
        {
            // The menu item inherits its row's bookmark as BindingContext; the cast throws if it
            // isn't a BookmarkModel.
            BookmarkModel model = (BookmarkModel)((MenuItem)sender).BindingContext;
            ((BookmarksViewModel)BindingContext).DeleteBookmark(model);
        }
    }
}
