/*
 * Shows one bookmark passed in through PageArgs, lets the user edit it in a pop-up, and can open
 * the devotion it points to. Load copies the bookmark and its note into bound properties.
 * OnEditTapped opens the pop-up with DoUpdateBookmark as its close handler, which saves through
 * DataManager and then either adopts the edited bookmark or puts the shown note back on it. Note
 * keeps the last saved text apart from the bookmark object the pop-up edits.
 */
using SilentiumApps.Xamarin.Base.Attributes;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Interfaces;
using SilentiumApps.Xamarin.Base.Managers;
using System;
using BrilaTra.Library.Managers;
using BrilaTra.Managers;
using BrilaTra.Models;
using BrilaTra.Resources;
using BrilaTra.Support;

namespace BrilaTra.ViewModels.Views
{
    public class BookmarkDetailViewModel : BaseViewModel, IViewModel
    {
        public LocalizedResources Resources { get; private set; }

        public BookmarkDetailViewModel() : base()
        {
            Resources = BaseSingleton<LocalizedResources>.Instance;
        }

        /// <summary>
        /// Unlike the other properties, TitlePage is a plain property; Load fills it from the
        /// bookmarks_title_text resource.
        /// </summary>
        public string TitlePage { get; set; }

        public BookmarkModel Bookmark
        {
            get
            {
                return GetValue<BookmarkModel>("Bookmark");
            }
            set
            {
                SetValue<BookmarkModel>(value, "Bookmark");
            }
        }

        public bool EmptyData
        {
            get
            {
                return GetValue<bool>("EmptyData");
            }
            set
            {
                SetValue<bool>(value, "EmptyData");
            }
        }

        public string Note
        {
            get
            {
                return GetValue<string>("Note");
            }
            set
            {
                SetValue<string>(value, "Note");
            }
        }

        public bool IsSavingData
        {
            get
            {
                return GetValue<bool>("IsSavingData");
            }
            set
            {
                SetValue<bool>(value, "IsSavingData");
            }
        }

        public void Load(BasePageArgs args = null)
        {
            try
            {
                IsLoading = true;
                IsSavingData = false;
                TitlePage = Resources["bookmarks_title_text"];

                // If args is null or not a PageArgs, arg is null and reading SelectedBookmark
                // throws. The catch then shows the generic alert, and the reset of IsLoading below
                // is skipped.
                var arg = args as PageArgs;

                // With no selected bookmark only EmptyData is set; Bookmark and Note keep whatever
                // they held before.
                if (arg.SelectedBookmark != null)
                {
                    Bookmark = arg.SelectedBookmark;
                    Note = Bookmark.Note;
                    EmptyData = false;
                }
                else
                    EmptyData = true;

                IsLoading = false;
            }
            catch (Exception)
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"], null);
            }
        }

        /// <summary>
        /// These IViewModel members are empty, so back, notification, resume and refresh events
        /// change nothing in this view model.
        /// </summary>
        public void OnBackAction()
        {

        }

        public void OnNotificationReceived()
        {

        }

        public void OnResume()
        {

        }

        public void Refresh(BasePageArgs args = null)
        {

        }

        [CommandViewModel]
        public void OnEditTapped(object state)
        {
            // The current Bookmark is handed to the pop-up, and the edited bookmark comes back as
            // the sender of DoUpdateBookmark.
            BaseSingleton<PageManager>.Instance.OpenBookmarkPopUp(Bookmark, new EventHandler(DoUpdateBookmark));
        }

        [CommandViewModel]
        public void ReadDevotion(object state)
        {
            // Needs a bookmark with a non-empty DevotionId; otherwise the tap does nothing.
            if (Bookmark != null && !string.IsNullOrEmpty(Bookmark.DevotionId))
            {
                BaseSingleton<PageManager>.Instance.GoDevotionalDetailPage(new PageArgs { DevotionId = Bookmark.DevotionId }, false);
            }
        }

        #region Private members

        async void DoUpdateBookmark(object sender, EventArgs e)
        {
            BookmarkModel result = null;
            var saved = false;
            IsSavingData = true;
            try
            {
                // A null sender skips the save. A sender of another type makes the cast throw, so
                // the generic alert shows and result stays null.
                result = (BookmarkModel)sender;
                if (result != null)
                {
                    // Copying the Id from the loaded bookmark makes the update target it, whatever
                    // Id the returned object carries.
                    result.Id = Bookmark.Id;
                    saved = await BaseSingleton<DataManager>.Instance.UpdateBookmark(result);
                    if (saved)
                    {
                        // The confirmation shows only when UpdateBookmark returns true; a false
                        // result shows no alert.
                        BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["bookmarkdetail_updatemessage_text"], Resources["bookmarkdetail_updatemessage_title"], Resources["exception_accept_button_text"], null);
                    }
                }
            }
            catch (Exception)
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"], null);
            }
            // The view takes the edited values only once the update is saved; otherwise the
            // bookmark, which the pop-up edited in place, gets back the note shown.
            if (result != null)
            {
                if (saved)
                {
                    Bookmark = result;
                    Note = result.Note;
                }
                else
                {
                    result.Note = Note;
                }
            }
            IsSavingData = false;
        }

        #endregion
    }
}
