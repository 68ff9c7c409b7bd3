/*
 * Shows devotions as a swipeable carousel of DevotionalDetailView items, fetched from DataManager
 * page by page, either unfiltered or filtered by a search text. Load rebuilds the list only when
 * it is empty, when the app language has changed or when the caller says the devotions changed. It
 * then loads extra pages until a requested position exists and moves the carousel there.
 * OnChangePage reacts to each swipe: at the last view it fetches one more page through
 * LoadMoreElements, updates the header title and starts loading the current view and the next two.
 * The page counters and the stored filter, shared by Load and LoadMoreElements, decide which page
 * comes next.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Xamarin.Forms;
using BrilaTra.Library.Managers;
using BrilaTra.Managers;
using BrilaTra.Models;
using BrilaTra.Resources;
using BrilaTra.Support;
using BrilaTra.Views;
using SilentiumApps.Xamarin.Base.Attributes;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Managers;
using SilentiumApps.Xamarin.Base.Support;
using SilentiumApps.Xamarin.Base.Interfaces;
using System.Threading.Tasks;

namespace BrilaTra.ViewModels.Views
{
    public class DevotionalCarouselViewModel : BaseViewModel, IViewModel
    {
        /// <summary>
        /// Search text of the last rebuild; empty means LoadMoreElements continues the unfiltered
        /// list.
        /// </summary>
        string filter;
        /// <summary>
        /// Language the current views were built in; a different AppLanguage forces Load to
        /// rebuild.
        /// </summary>
        public string currentLanguage;
        /// <summary>
        /// Last page fetched for the unfiltered list and, below, for the filtered list; both go
        /// back to 1 on each rebuild.
        /// </summary>
        int page = 0;
        int searchPage = 0;

        public LocalizedResources Resources { get; private set; }
        public DevotionalCarouselViewModel() {
            Resources = BaseSingleton<LocalizedResources>.Instance;
        }

        public bool EmptyData {
            get { return GetValue<bool>("EmptyData"); }
            set { SetValue(value, "EmptyData"); }
        }

        public int CarouselPositon {
            get { return GetValue<int>("CarouselPositon"); }
            set { SetValue(value, "CarouselPositon"); }
        }

        public ObservableCollection<Xamarin.Forms.ContentView> DevotionalViewList {
            get { return GetValue<ObservableCollection<Xamarin.Forms.ContentView>>("DevotionalViewList"); }
            set { SetValue(value, "DevotionalViewList"); }
        }

        public string TitlePage { get; set; }

        public async void Load(BasePageArgs args = null) {

            string tempLanguaje = BaseSingleton<DataManager>.Instance.AppLanguage;

            try {

                // args must be a PageArgs or null; any other type throws here and ends in the
                // generic alert below.
                var arguments = (PageArgs)args;
                // Starts at the first view; the position asked for is set below, once its page is in.
                CarouselPositon = 0;
                // When none of these holds, the existing views are kept and only the position
                // below is applied.
                if (DevotionalViewList == null || DevotionalViewList.Count == 0 || !tempLanguaje.Equals(currentLanguage) || (arguments != null && arguments.DevotionsListChanged)) {
                    
                    List<DevotionModel> devotionList = null;

                    IsLoading = true;
                    // Cleared so the empty state does not show while the fetch runs.
                    EmptyData = false;
                    currentLanguage = BaseSingleton<DataManager>.Instance.AppLanguage;
                    page = 1;
                    searchPage = 1;
                    if (arguments == null || string.IsNullOrWhiteSpace(arguments.Filter)) {
                        devotionList = await BaseSingleton<DataManager>.Instance.GetDevotions(page);
                    }
                    else {
                        devotionList = await BaseSingleton<DataManager>.Instance.GetFilterDevotions(searchPage, arguments.Filter);
                    }
                    // A null result keeps whatever views were there before.
                    if (devotionList != null) {
                        var devotionalList = new ObservableCollection<Xamarin.Forms.ContentView>();
                        foreach (var devotion in devotionList) {
                            devotionalList.Add(new DevotionalDetailView(devotion));
                        }
                        DevotionalViewList = devotionalList;
                    }
                    filter = arguments != null && !string.IsNullOrWhiteSpace(arguments.Filter) ? arguments.Filter : string.Empty;
                }
                // Position 0 needs nothing more, since the carousel was already reset to it.
                if (arguments != null && arguments.DevotionPositionList != 0) {
                    if (DevotionalViewList != null) {
                        // Counts how many views are missing to reach the requested position. With
                        // 20 loaded and position 45, viewsAfterPosition is -26, giving ceil(26/20) = 2
                        // extra loads, which assumes 20 devotionals per page.
                        int viewsAfterPosition = DevotionalViewList.Count - (arguments.DevotionPositionList + 1);
                        if (viewsAfterPosition < 0) {
                            int missingPages = (int)Math.Ceiling(-viewsAfterPosition / 20D);
                            if (missingPages > 0) {
                                for (int i = 0; i < missingPages; i++) {
                                    // Each call fetches one page through the path chosen by the
                                    // filter stored above.
                                    await LoadMoreElements();
                                }
                            }
                        }
                    }
                    CarouselPositon = arguments.DevotionPositionList;
                }
            }
            catch(ServerException e) {
                BaseSingleton<AlertManager>.Instance.ShowAlert(e.Message, Resources["exception_error_title"], Resources["exception_accept_button_text"]);
            }
            catch(Exception) {
                BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
            }
            IsLoading = false;
            // Runs after the catches too, so a failed load with no earlier views shows the empty
            // state.
            EmptyData = DevotionalViewList == null || DevotionalViewList.Count == 0;
        }

        public void OnBackAction() {
            // A carousel whose load failed or came back empty has no view to stop.
            if (DevotionalViewList != null && CarouselPositon < DevotionalViewList.Count) {
                ((DevotionalDetailViewModel)DevotionalViewList[CarouselPositon].BindingContext).OnBackAction();
            }
        }

        public void OnNotificationReceived() {
        }

        public void OnResume() {
        }

        public void Refresh(BasePageArgs args = null) {
        }

        [CommandViewModel]
        public async void OnChangePage(object state) {
            // Reaching the last view fetches the next page before the views ahead are loaded.
            if (DevotionalViewList != null && CarouselPositon == DevotionalViewList.Count - 1) {
                await LoadMoreElements();
            }
            if (DevotionalViewList != null) {
                // The header shows the date of the devotion on screen, whichever load ends last.
                if (CarouselPositon < DevotionalViewList.Count)
                    Device.BeginInvokeOnMainThread(() => BaseSingleton<PageManager>.Instance.SetTitle(((DevotionalDetailViewModel)DevotionalViewList[CarouselPositon].BindingContext).CarouselDevotion.MeditationDateText));
                // Loads the current view and the two after it; near the end an index past the last
                // view throws and the empty catch ignores it. With 20 views at position 19, index
                // 19 loads and 20 and 21 are skipped.
                for (int i = CarouselPositon; i < CarouselPositon + 3; i++) {
                    try {
						((DevotionalDetailViewModel)DevotionalViewList[i].BindingContext).Load();
					}
					catch {
					}
                }
            }
        }

        /// <summary>
        /// Appends one more page to DevotionalViewList, following the filtered or unfiltered path
        /// depending on whether filter is set. The counter goes up even when no fetch is made, so
        /// past the end it keeps growing.
        /// </summary>
        async Task LoadMoreElements() {
            List<DevotionModel> devotionList = null;
            if (string.IsNullOrWhiteSpace(filter)) {
                int pages = BaseSingleton<DataManager>.Instance.GetDevotionalsCountPage();
                page++;
                // A page count of 0 is not treated as a limit, so the fetch goes ahead. With 3
                // pages, moving page from 3 to 4 fetches nothing and no views are added.
                if (pages == 0 || page <= pages) {
                    devotionList = await BaseSingleton<DataManager>.Instance.GetDevotions(page);
                }
            }
            else {
                int pages = BaseSingleton<DataManager>.Instance.GetDevotionalsSearchCountPage();
                searchPage++;
                // Same rule for the search results, using the search page count.
                if (pages == 0 || searchPage <= pages) {
                    devotionList = await BaseSingleton<DataManager>.Instance.GetFilterDevotions(searchPage, filter);
                }
            }
            if (devotionList != null) {
                foreach (var devotion in devotionList) {
                    DevotionalViewList.Add(new DevotionalDetailView(devotion));
                }
            }
        }
    }
}
