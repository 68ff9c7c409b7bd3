/*
 * Backs the paged devotion list. Load fetches the first page when the list is empty or the app
 * language has changed, and keeps a copy in BackUpDevotionList. LoadMoreItems appends further
 * pages of either the full list or the active search. OnSearch swaps in the first page of results
 * and records the term in searchFilter, while OnCloseSearchBox restores the backup and ends the
 * search. Picking a devotion opens the carousel page at its index. Refresh runs Load on first use,
 * or otherwise rebuilds the collection and asks the page to scroll back to the last picked item.
 */
using SilentiumApps.Xamarin.Base.Attributes;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Interfaces;
using SilentiumApps.Xamarin.Base.Managers;
using SilentiumApps.Xamarin.Base.Support;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using BrilaTra.Library.Managers;
using BrilaTra.Library.Support;
using BrilaTra.Managers;
using BrilaTra.Models;
using BrilaTra.Resources;
using BrilaTra.Support;
using Xamarin.Forms;

namespace BrilaTra.ViewModels.Views
{
    public class DevotionalsViewModel : BaseViewModel, IViewModel
    {
        public LocalizedResources Resources { get; private set; }

        private bool filterApplied;
        /// <summary>
        /// Sent to the carousel page as DevotionsListChanged; it is set to true whenever the list
        /// is loaded, searched or restored.
        /// </summary>
        private bool listChanged;
        /// <summary>
        /// True until the first Refresh, which always runs the full Load.
        /// </summary>
        private bool isFirsTime;

        /// <summary>
        /// Last page of the full list fetched; Load resets it to 1.
        /// </summary>
        private int page;
        /// <summary>
        /// Last page of search results fetched; OnSearch resets it to 1.
        /// </summary>
        private int searchPage;
        // The filter of the search shown, null when the full list is shown; the box's text may
        // differ from it.
        private string searchFilter;

        /// <summary>
        /// Refresh invokes this with the last picked devotion as the sender, so the page can scroll
        /// the list back to it.
        /// </summary>
        public EventHandler SetScrollPositonList;
        /// <summary>
        /// App language at the last full load; when it changes, Load fetches the list again.
        /// </summary>
        public string currentLanguage;

        public DevotionalsViewModel(EventHandler setScrollPositonList)
        {
            Resources = BaseSingleton<LocalizedResources>.Instance;
            isFirsTime = true;
            SetScrollPositonList = setScrollPositonList;
        }

        public ObservableCollection<DevotionModel> DevotionList
        {
            get
            {
                return GetValue<ObservableCollection<DevotionModel>>();
            }
            set
            {
                SetValue(value);
            }
        }

        /// <summary>
        /// Copy of the unfiltered list, restored by OnCloseSearchBox; it is replaced only while no
        /// search is active, so search results never overwrite it.
        /// </summary>
        private ObservableCollection<DevotionModel> BackUpDevotionList
        {
            get;
            set;
        }

        public DevotionModel SelectedDevotion
        {
            get
            {
                return GetValue<DevotionModel>();
            }
            set
            {
                SetValue(value);
                if (value != null)
                {
                    // The index refers to the list shown, which during a search is the results
                    // list, and searchFilter is sent along with it.
                    SelectedIndex = DevotionList.IndexOf(value);
                    BaseSingleton<PageManager>.Instance.GoCarouselPage(new PageArgs
                    {
                        DevotionPositionList = SelectedIndex,
                        DevotionsListChanged = listChanged,
                        Filter = searchFilter
                    }, false);
                }
            }
        }

        public bool EmptyData
        {
            get
            {
                return GetValue<bool>();
            }
            set
            {
                SetValue(value);
            }
        }

        public bool IsFilterVisible
        {
            get
            {
                return GetValue<bool>();
            }
            set
            {
                SetValue(value);
            }
        }

        public bool IsLoadingNewElements
        {
            get
            {
                return GetValue<bool>();
            }
            set
            {
                SetValue(value);
            }
        }

        public string Filter
        {
            get
            {
                return GetValue<string>();
            }
            set
            {
                SetValue(value);
            }
        }

        public string TitlePage { get; set; }
        private int SelectedIndex;       


        public async void Load(BasePageArgs args = null)
        {
            TitlePage = Resources["devotionallist_title"];
            BaseSingleton<PageManager>.Instance.SetSearchButton(true);
            // The handler is added again on every call to Load.
            BaseSingleton<PageManager>.Instance.OnSearchIconTapped += OpenSearchBox;
            // Closes any open search first, which restores the backup list; before the first load
            // that backup is null.
            OnCloseSearchBox(null);

            var nCurrentLanguage = DataManager.Instance.AppLanguage;

            try
            {
                // On the first call currentLanguage is null, so the comparison fails and the list
                // is fetched.
                if (DevotionList == null || DevotionList.Count == 0 || !nCurrentLanguage.Equals(currentLanguage))
                {                    
                    IsLoading = true;
                    EmptyData = false;
                    currentLanguage = DataManager.Instance.AppLanguage;
                    page = 1;
                    var devotionList = await DataManager.Instance.GetDevotions(page);
                    listChanged = true;
                    filterApplied = false;
                    if (devotionList != null)
                    {
                        if(Device.RuntimePlatform == Device.iOS)
                        {
                            await Task.Delay(1000);
                        }
                        DevotionList = new ObservableCollection<DevotionModel>(devotionList);
                        // A separate collection, so items appended to DevotionList later reach it
                        // only when LoadMoreItems copies the list again.
                        BackUpDevotionList = new ObservableCollection<DevotionModel>(DevotionList);
                    }
                }
            }
            catch (ServerException e)
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(e.Message, Resources["exception_error_title"], Resources["exception_accept_button_text"]);
            }
            catch (Exception)
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
            }
            IsLoading = false;
            // Reflects whatever list remains, so a failed first load shows the empty state.
            EmptyData = DevotionList == null || DevotionList.Count == 0;
        }
        public void OnBackAction()
        {
        }

        public void OnNotificationReceived()
        {
        }

        public void OnResume()
        {
        }

        public async void Refresh(BasePageArgs args = null)
        {
            // The first Refresh, and one after a load that brought no list, performs the full
            // Load; later calls only rebuild the collection from the items already present.
            if (isFirsTime || DevotionList == null || DevotionList.Count == 0)
            {
                Load(args);
                // Load is not awaited, so this flag turns false as soon as Load reaches its first
                // await.
                isFirsTime = false;               
            }
            else
            {
                IsLoading = true;
                if (Device.RuntimePlatform == Device.iOS)
                {
                    await Task.Delay(1000);
                }
                DevotionList = new ObservableCollection<DevotionModel>(DevotionList);

                if (SelectedDevotion != null)
                {
                    SetScrollPositonList?.Invoke(SelectedDevotion, EventArgs.Empty);
                    // Clearing the selection re-enters the setter with null, which does not
                    // navigate.
                    SelectedDevotion = null;
                }
                IsLoading = false;
            }
            BaseSingleton<PageManager>.Instance.SetSearchButton(true);
        }

        /// <summary>
        /// The flag blocks overlapping calls. The page is advanced before the bound check: with
        /// countPage 5 and page 5, page becomes 6, nothing is fetched, and the empty list made
        /// above adds nothing.
        /// </summary>
        [CommandViewModel]
        public async void LoadMoreItems(object state)
        {
            if (!IsLoadingNewElements)
            {
                IsLoadingNewElements = true;
                var devotionals = new List<DevotionModel>();

                try
                {
                    // Verifyin if a search is been made to load filter information
                    if (searchFilter != null)
                    {
                        int countPage = DataManager.Instance.GetDevotionalsSearchCountPage();
                        searchPage = searchPage + 1;
                        if (searchPage <= countPage)
                        {
                            devotionals = await DataManager.Instance.GetFilterDevotions(searchPage, searchFilter);
                        }
                    }
                    else
                    {
                        int countPage = DataManager.Instance.GetDevotionalsCountPage();
                        page = page + 1;
                        if (page <= countPage)
                        {
                            devotionals = await DataManager.Instance.GetDevotions(page);
                        }
                    }

                    // A null page result makes this loop throw, and the catch steps the page back.
                    foreach (var devotional in devotionals)
                    {
                        DevotionList.Add(devotional);
                    }

                    if (searchFilter == null)
                    {
                        // Only unfiltered pages are copied, so closing a search restores every
                        // full-list page loaded so far.
                        BackUpDevotionList = new ObservableCollection<DevotionModel>(DevotionList);
                    }
                }
                catch (Exception e)
                {
                    // The page that failed is asked for again on the next scroll.
                    if (searchFilter != null)
                    {
                        searchPage = searchPage - 1;
                    }
                    else
                    {
                        // For example, a failed fetch of page 3 sets page back to 2, so the next
                        // scroll asks for page 3 again.
                        page = page - 1;
                    }
                    BaseSingleton<AlertManager>.Instance.ShowAlert(e is ServerException ? e.Message : Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
                }

                IsLoadingNewElements = false;
            }
        }

        [CommandViewModel]
        public void OnCloseSearchBox(object state)
        {
            IsFilterVisible = false;
            filterApplied = false;
            searchFilter = null;
            listChanged = true;
            DevotionList = BackUpDevotionList;
            EmptyData = DevotionList == null || DevotionList.Count == 0;
            Filter = "";
        }

        private void OpenSearchBox(object sender, EventArgs args)
        {
            IsFilterVisible = true;
        }

        /// <summary>
        /// An empty Filter only clears filterApplied and leaves the list as it is. searchFilter is
        /// set only when results arrive, so after a failed search LoadMoreItems keeps its previous
        /// mode.
        /// </summary>
        [CommandViewModel]
        public async void OnSearch(object state)
        {
            listChanged = true;
            if (!string.IsNullOrEmpty(Filter))
            {
                filterApplied = true;
                searchPage = 1;
                try
                {
                    IsLoading = true;
                    EmptyData = false;
                    var devotions = await DataManager.Instance.GetFilterDevotions(searchPage, Filter);
                    if (devotions != null)
                    {
                        DevotionList = new ObservableCollection<DevotionModel>(devotions);
                        searchFilter = Filter;
                    }                    
                }
                catch (ServerException e)
                {
                    BaseSingleton<AlertManager>.Instance.ShowAlert(e.Message, Resources["exception_error_title"], Resources["exception_accept_button_text"]);
                }
                catch (Exception)
                {
                    BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
                }
                IsLoading = false;
                // An empty or failed search shows the empty state over whatever list remains.
                EmptyData = DevotionList == null || DevotionList.Count == 0;
            }
            else
            {
                filterApplied = false;
            }
        }

    }
}
