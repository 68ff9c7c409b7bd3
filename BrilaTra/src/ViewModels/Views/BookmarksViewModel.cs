/*
 * Shows the user's saved bookmarks in pages of 15. Load fetches the whole list once from
 * DataManager and puts its first 15 items in the bindable BookmarkList. LoadMoreItems then appends
 * the next 15 from the same fetched list without fetching again. Tapping an item opens its detail
 * page, and DeleteBookmark asks DataManager to delete one. Failures in either call end in a
 * localized alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using SilentiumApps.Xamarin.Base.Attributes;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Managers;
using SilentiumApps.Xamarin.Base.Support;
using SilentiumApps.Xamarin.Base.Interfaces;
using BrilaTra.Library.Managers;
using BrilaTra.Models;
using BrilaTra.Managers;
using BrilaTra.Resources;
using BrilaTra.Support;

namespace BrilaTra.ViewModels.Views
{
    public class BookmarksViewModel : BaseViewModel, IViewModel
    {
        /// <summary>
        /// Full result of the last fetch; BookmarkList only ever holds a prefix of it, fed page by
        /// page by LoadMoreItems.
        /// </summary>
        private List<BookmarkModel> bookmarkList;
        /// <summary>
        /// Number of 15-item pages currently shown; Load sets it to 1 and LoadMoreItems raises it.
        /// </summary>
        private int page;
        public LocalizedResources Resources { get; private set; }
        public BookmarksViewModel() {
            Resources = BaseSingleton<LocalizedResources>.Instance;
        }

        public bool EmptyData {
            get { return GetValue<bool>("EmptyData"); }
            set { SetValue(value, "EmptyData"); }
        }

        public ObservableCollection<BookmarkModel> BookmarkList {
            get { return GetValue<ObservableCollection<BookmarkModel>>("BookmarkList"); }
            set { SetValue(value, "BookmarkList"); }
        }

        public BookmarkModel BookmarkSelected
        {
            get { return GetValue<BookmarkModel>("BookmarkSelected"); }
            set
            {
                SetValue(value, "BookmarkSelected");
                // Clearing the selection right after navigating lets the same row be tapped again;
                // the nested set with null skips this branch, so it does not recurse further.
                if (value != null)
                {
                    OnBookmarkTapped(value); 
                    BookmarkSelected = null;
                }
            }
        }

        public bool HasBookmarks
        {
            get { return GetValue<bool>("HasBookmarks"); }
            set { SetValue(value, "HasBookmarks"); }
        }

        public string TitlePage { get; set; }

        /// <summary>
        /// async void, so callers cannot await it; every exception is caught here and shown as an
        /// alert, a ServerException with its own message and anything else with a generic localized
        /// one.
        /// </summary>
        public async void Load(BasePageArgs args = null) {
            TitlePage = Resources["bookmarks_title_text"];
            IsLoading = true;
            try {
                bookmarkList = await BaseSingleton<DataManager>.Instance.GetBookmarks();
                page = 1;
                BookmarkList = await Task.Run(() => { return new ObservableCollection<BookmarkModel>(bookmarkList.Take(15).ToList()); });
            }
            catch (ServerException e) {
                BaseSingleton<AlertManager>.Instance.ShowAlert(e.Message, Resources["exception_error_title"], Resources["exception_accept_button_text"]);
            }
            catch (Exception) {
                BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
            }
            IsLoading = false;
            // Computed after the catches, so a failed first load leaves BookmarkList null and
            // reports empty.
            EmptyData = BookmarkList == null || BookmarkList.Count == 0;
        }

        public void OnBackAction() {
        }

        public void OnNotificationReceived() {
        }

        public void OnResume() {
        }

        public void Refresh(BasePageArgs args = null) {
        }

        [CommandViewModel]
        public void LoadMoreItems(object state) {
            // Nothing more to append once the shown list has as many items as the fetched one.
            if (BookmarkList.Count == bookmarkList.Count) {
                return;
            }
            page++;
            // Example with 40 bookmarks: going to page 2 takes 30 items and adds indexes 15 to 29,
            // page 3 takes all 40 and adds 30 to 39, and the next call returns early.
            var tempList = bookmarkList.Take(page * 15).ToList();
            for (int i = (page - 1) * 15; i < tempList.Count; i++) {
                BookmarkList.Add(tempList[i]);
            }
        }

        void OnBookmarkTapped(BookmarkModel selectedBookmark)
        {
            if (selectedBookmark != null)
            {
                PageArgs pageArgs = new PageArgs { SelectedBookmark = selectedBookmark };
                BaseSingleton<PageManager>.Instance.GoBookmarkDetailPage(pageArgs, false);
            }
        }

        public async void DeleteBookmark(BookmarkModel model) {
            try {
                IsLoading = true;
                var isDeletedOnDatabase = await BaseSingleton<DataManager>.Instance.DeleteBookmarks(model.Id);
                // The row leaves the screen only when DataManager reports the deletion succeeded;
                // a false result changes nothing shown.
                if (isDeletedOnDatabase) {
                    BookmarkList.Remove(model);
                }
            }
            catch (ServerException e) {
                BaseSingleton<AlertManager>.Instance.ShowAlert(e.Message, Resources["exception_error_title"], Resources["exception_accept_button_text"]);
            }
            catch (Exception) {
                BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
            }
            EmptyData = BookmarkList == null || BookmarkList.Count == 0;
            IsLoading = false;
        }
    }
}
