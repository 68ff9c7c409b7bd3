/*
 * Shows the app's screens in turn by replacing Application.Current.MainPage: the login page
 * without a session, the first profile page for a reader without a profile, and otherwise one
 * LayoutPage built by DoLogin. DoLogin also creates a NavigationManager and subscribes to its
 * events, so every page it later picks goes through ShowPage into the layout's detail view model.
 * Layout, title, tab and navigation calls need that layout and navigation manager, so they work
 * only after DoLogin has run for a reader with a profile, and until Init or DoLogout clears them.
 * Pop-ups are built and shown directly, and the caller's close handler is attached before Show.
 */
using System;
using System.Threading.Tasks;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Interfaces;
using BrilaTra.Library.Managers;
using BrilaTra.Library.Navigation;
using BrilaTra.Models;
using BrilaTra.Pages;
using BrilaTra.Support;
using BrilaTra.ViewModels;
using BrilaTra.Views.PopUpViews;
using Xamarin.Forms;

namespace BrilaTra.Managers
{
    /// <summary>
    /// Puts the app's pages on screen: the login, the first profile, and the main layout whose
    /// detail shows NavigationManager's pages; opens the pop-ups over the page on screen.
    /// </summary>
    public class PageManager : BaseSingleton<PageManager>
    {
        /// <summary>
        /// Null until DoLogin builds the layout for a reader with a profile, and null again after
        /// Init; Detail reads through it.
        /// </summary>
        private LayoutPage layoutPage;
        /// <summary>
        /// Created in DoLogin after the subscription check; the Go methods, GoBack and OnChangeTab
        /// call it without a null check.
        /// </summary>
        private NavigationManager navigationManager;

        /// <summary>
        /// Raised only by OpenSearchBox, for pages that subscribed to it.
        /// </summary>
        public event EventHandler OnSearchIconTapped;

        private PageManager()
        { }

        /// <summary>
        /// Only works while layoutPage is set, so SetTitle, SetSearchButton, ShowPage and the
        /// OnMultiView handler all depend on DoLogin having built the layout.
        /// </summary>
        private LayoutPageDetailViewModel Detail => layoutPage.LayoutPageDetailViewModel;

        /// <summary>
        /// Forgets the main layout of an earlier start.
        /// </summary>
        public void Init()
        {
            // Both are cleared together, so a later DoLogin builds a new layout and a new
            // navigation manager and registers its handlers on the new one.
            layoutPage = null;
            navigationManager = null;
        }

        #region Start and session

        public void InitWithOutSession()
        {
            Application.Current.MainPage = new LoginPage();
        }

        public void InitWithSession()
        {
            // Same path as OpenFromNotification, except fromNotification is false, so no
            // notification devotion is opened first.
            DoLogin(BaseSingleton<DataManager>.Instance.HasProfile, null, false);
        }

        public void OpenFromNotification(PageArgs args)
        {
            DoLogin(BaseSingleton<DataManager>.Instance.HasProfile, args, true);
        }

        /// <summary>
        /// A reader without a profile goes to the first profile screen; one with a profile to the
        /// main layout, whose first page depends on the subscription.
        /// </summary>
        public async void DoLogin(bool hasProfile, PageArgs args, bool fromNotification)
        {
            // Without a profile, layoutPage and navigationManager are left as they are, and none
            // of the layout's state is built.
            if (!hasProfile)
            {
                Application.Current.MainPage = new FirstProfilePage();
                return;
            }

            // The layout is put on screen before the subscription check is awaited, so the reader
            // sees it while that check runs.
            layoutPage = new LayoutPage();
            Application.Current.MainPage = layoutPage;

            bool subscribed;
            try
            {
                subscribed = await BaseSingleton<DataManager>.Instance.CheckUserSubscription();
            }
            catch (Exception)
            {
                // Without the service or a cached profile, the last known state stands.
                subscribed = BaseSingleton<DataManager>.Instance.HasSubcriptions;
            }
            // Runs after layoutPage is assigned, so the menu's IsUserSubscribed flag and
            // DataManager's HasSubcriptions both get the result.
            ChangeSubscriptedMode(subscribed);

            // All handlers are attached before Init below, so the first page Init picks already
            // reaches the layout through ShowPage.
            navigationManager = new NavigationManager();
            navigationManager.OnPageChange += (s, e) => ShowPage((BasePage)s, false);
            navigationManager.OnPageChangeFromBack += (s, e) => ShowPage((BasePage)s, true);
            navigationManager.OnViewChange += (s, e) => ShowPage((BasePage)s, false);
            // The sender is the visibility itself, boxed as a bool.
            navigationManager.OnSetBackButtonVisibility += (s, e) => Detail.ShowButtonBack = (bool)s;
            navigationManager.OnMultiView += (s, e) =>
            {
                var page = (BasePage)s;
                Detail.ViewItems = page.GetViewList();
                // Tabs show only for a page with at least two views: three views give tabs, and
                // one view gives none.
                Detail.HasTabs = Detail.ViewItems.Count > 1;
                Detail.SelectedIndex = page.GetViewId();
            };
            // A notification's devotion opens first only for a subscribed reader; any other
            // reader starts on Subscriptions, as a start without a notification does.
            navigationManager.Init(subscribed, fromNotification && subscribed, subscribed ? args : null);
        }

        /// <summary>
        /// Session data goes first, then the layout and navigation are dropped, so the login page
        /// that follows starts from nothing.
        /// </summary>
        public void DoLogout()
        {
            BaseSingleton<DataManager>.Instance.CleanSessionAndConfigurations();
            Init();
            InitWithOutSession();
        }

        /// <summary>
        /// The page's view goes into the layout's content, its view model loads (refreshes when
        /// coming back) and its title shows in the header. The search button is off unless the
        /// page turns it on.
        /// </summary>
        private void ShowPage(BasePage page, bool fromBack)
        {
            var view = page.GetView();
            // Reset before the new view is shown, so a page that turns the button on with
            // SetSearchButton during Load keeps it on.
            Detail.HasSearchButton = false;
            Detail.SelectedIndex = page.GetViewId();
            Detail.ContentView = view;

            // A view whose BindingContext is not an IViewModel is shown without Load or Refresh,
            // and the previous title stays in the header.
            if (view?.BindingContext is IViewModel viewModel)
            {
                if (fromBack)
                    viewModel.Refresh(page.Args);
                else
                    viewModel.Load(page.Args);
                Detail.Title = viewModel.TitlePage;
            }
        }

        /// <summary>
        /// Null before DoLogin has created navigation, or when the current view's BindingContext is
        /// not an IViewModel.
        /// </summary>
        private IViewModel CurrentViewModel => navigationManager?.GetView()?.BindingContext as IViewModel;

        #endregion

        #region Layout

        public void ToggleMenu()
        {
            layoutPage?.ToggleMenu();
        }

        /// <summary>
        /// Before a layout exists, only DataManager's flag changes.
        /// </summary>
        public void ChangeSubscriptedMode(bool subscribed)
        {
            if (layoutPage != null)
                layoutPage.LayoutPageMasterViewModel.IsUserSubscribed = subscribed;
            BaseSingleton<DataManager>.Instance.HasSubcriptions = subscribed;
        }

        public void SetSearchButton(bool visible)
        {
            Detail.HasSearchButton = visible;
        }

        public void SetTitle(string title)
        {
            Detail.Title = title;
        }

        /// <summary>
        /// Does the same as SetTitle.
        /// </summary>
        public void ChangeTitle(string title)
        {
            Detail.Title = title;
        }

        public void OnChangeTab(int index)
        {
            // navigationManager exists only after DoLogin for a reader with a profile.
            navigationManager.SetView(index);
        }

        public void OpenSearchBox()
        {
            OnSearchIconTapped?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Shows on whatever MainPage is current at the time, and the task gives the text of the
        /// tapped button.
        /// </summary>
        public Task<string> DisplayAlertSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            return Application.Current.MainPage.DisplayActionSheet(title, cancel, destruction, buttons);
        }

        #endregion

        #region Navigation

        public void GoBack(PageArgs args)
        {
            // The current view model's back action runs before navigation moves on, while its page
            // is still the current one.
            CurrentViewModel?.OnBackAction();
            navigationManager.GoBack(args);
        }

        public void GoDevotionalsPage(PageArgs args = null, bool fromMenu = false)
        {
            // Each Go method forwards args and fromMenu unchanged to navigationManager, so each
            // one needs DoLogin to have run for a reader with a profile.
            navigationManager.GoDevotionalsPage(args, fromMenu);
        }

        public void GoDevotionalDetailPage(PageArgs args = null, bool fromMenu = false)
        {
            navigationManager.GoDevotionalDetailPage(args, fromMenu);
        }

        public void GoCarouselPage(PageArgs args = null, bool fromMenu = false)
        {
            navigationManager.GoCarousel(args, fromMenu);
        }

        public void GoBookmarksPage(PageArgs args = null, bool fromMenu = false)
        {
            navigationManager.GoBookmarksPage(args, fromMenu);
        }

        public void GoBookmarkDetailPage(PageArgs args = null, bool fromMenu = false)
        {
            navigationManager.GoBookmarkDetailPage(args, fromMenu);
        }

        public void GoSubscriptionsPage(PageArgs args = null, bool fromMenu = false)
        {
            navigationManager.GoSubscriptionsPage(args, fromMenu);
        }

        public void GoProfilePage(PageArgs args = null, bool fromMenu = false)
        {
            navigationManager.GoProfilePage(args, fromMenu);
        }

        public void GoSettingsPage(PageArgs args = null, bool fromMenu = false)
        {
            navigationManager.GoSettingsPage(args, fromMenu);
        }

        public void GoContactPage(PageArgs args = null, bool fromMenu = false)
        {
            navigationManager.GoContactPage(args, fromMenu);
        }

        #endregion

        #region Pop-ups

        public void OpenLoginPopUp(EventHandler onClose)
        {
            var popUp = new LoginPopUp();
            // The handler is attached before Show, so a pop-up that closes at once still reports
            // it.
            popUp.OnClose += onClose;
            popUp.Show();
        }

        public void OpenRegistrationPopUp(EventHandler onClose)
        {
            var popUp = new RegistrationPopUp();
            popUp.OnClose += onClose;
            popUp.Show();
        }

        public void OpenWelcomePopUp(EventHandler onClose)
        {
            var popUp = new WelcomePopUp();
            popUp.OnClose += onClose;
            popUp.Show();
        }

        public void OpenBookmarkPopUp(BookmarkModel bookmark, EventHandler onClose)
        {
            var popUp = new BookmarkPopUp(bookmark);
            popUp.OnClose += onClose;
            popUp.Show();
        }

        public void OpenScripturePopUp(DevotionModel devotion)
        {
            // The scripture and author pop-ups take no close handler, so the caller is not told
            // when they close.
            new ScripturePopUp(devotion).Show();
        }

        public void OpenAuthorPopUp(AuthorModel author)
        {
            new AuthorPopUp(author).Show();
        }

        #endregion
    }
}
