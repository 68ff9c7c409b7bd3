/*
 * Holds the state a layout detail page binds to (tabs, menu shadow, title, search and back
 * buttons, sync and loading flags, and the hosted content view) and passes back, menu, tab and
 * search commands to the shared PageManager instance. Each property is read and written through
 * the base class GetValue and SetValue, using its own name as the string key. Every command
 * reaches the page only through the PageManager singleton.
 */
using SilentiumApps.Xamarin.Base.Attributes;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Controls;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrilaTra.Managers;

namespace BrilaTra.ViewModels
{
    public class LayoutPageDetailViewModel : BaseViewModel
    {
        public bool HasTabs
        {
            get { return GetValue<bool>("HasTabs"); }
            set { SetValue<bool>(value, "HasTabs"); }
        }

        public bool HasMenuShadow
        {
            get { return GetValue<bool>("HasMenuShadow"); }
            set { SetValue<bool>(value, "HasMenuShadow"); }
        }

        public bool HasSearchButton
        {
            get { return GetValue<bool>("HasSearchButton"); }
            set { SetValue<bool>(value, "HasSearchButton"); }
        }

        public List<ViewItem> ViewItems
        {
            get { return GetValue<List<ViewItem>>("ViewItems"); }
            set { SetValue<List<ViewItem>>(value, "ViewItems"); }
        }

        public int SelectedIndex
        {
            get { return GetValue<int>("SelectedIndex"); }
            set { SetValue<int>(value, "SelectedIndex"); }
        }
      

        public string Title
        {
            get { return GetValue<string>("Title"); }
            set { SetValue<string>(value, "Title"); }
        }

        public bool ShowButtonBack
        {
            get { return GetValue<bool>("ShowButtonBack"); }
            set { SetValue<bool>(value, "ShowButtonBack"); }
        }

        public bool IsSynchronized
        {
            get { return GetValue<bool>("IsSynchronized"); }
            set { SetValue<bool>(value, "IsSynchronized"); }
        }

        public bool IsLoadingOrder
        {
            get { return GetValue<bool>("IsLoadingOrder"); }
            set { SetValue<bool>(value, "IsLoadingOrder"); }
        }

        public Xamarin.Forms.View ContentView
        {
            get
            {
                return GetValue<Xamarin.Forms.View>("ContentView");
            }
            set
            {
                SetValue<Xamarin.Forms.View>(value, "ContentView");
            }
        }

        public LayoutPageDetailViewModel()
        {
            // Only these three flags get explicit starting values; the other properties are left
            // to whatever the base class returns for a key that was never set.
            ShowButtonBack = false;
            HasSearchButton = false;
            IsLoadingOrder = false;
        }

        #region Private members     

        [CommandViewModel]
        void ExecuteBack(object state)
        {
            BaseSingleton<PageManager>.Instance.GoBack(null);
        }

        private bool MenuFlag;
        [CommandViewModel]
        async void ExecuteMenu(object state)
        {
            // A call that arrives during the 100 ms wait finds MenuFlag true and returns without
            // toggling, so two quick taps toggle the menu once. The flag is set before the await,
            // so the second call already sees it.
            if (MenuFlag.Equals(false))
            {
                MenuFlag = true;
                BaseSingleton<PageManager>.Instance.ToggleMenu();
                await Task.Delay(100);
                MenuFlag = false;
            }
        }

        [CommandViewModel]
        void OnTabTapped(object state)
        {
            // The tab index arrives as the command parameter and must be a boxed int; a null or
            // any other type throws on the unboxing cast before PageManager is called.
            var index = (int)state;
            BaseSingleton<PageManager>.Instance.OnChangeTab(index);
        }

        [CommandViewModel]
        void ExecuteSearch(object state)
        {
            BaseSingleton<PageManager>.Instance.OpenSearchBox();
        }

        #endregion
    }
}
