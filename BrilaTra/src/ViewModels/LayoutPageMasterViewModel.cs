/*
 * Backs the side menu by exposing the shared localized strings and a subscription flag for
 * binding, and turns each menu entry into a PageManager navigation call.
 */
using SilentiumApps.Xamarin.Base.Attributes;
using SilentiumApps.Xamarin.Base.Base;
using BrilaTra.Managers;
using BrilaTra.Resources;

namespace BrilaTra.ViewModels
{
    /// <summary>
    /// Menu view model.
    /// Implementation of LayoutPageMasterViewModel.
    /// </summary>
    public class LayoutPageMasterViewModel : BaseViewModel
    {
        public LocalizedResources Resources { get; private set; }

        public bool IsUserSubscribed
        {
            get
            {
                // IsUserSubscribed is only stored and read here; nothing in this class sets it.
                return  GetValue<bool>("IsUserSubscribed");
            }
            set
            {
                SetValue<bool>(value, "IsUserSubscribed");
            }
        }

        public LayoutPageMasterViewModel() : base()
        {
            // Resources points at the shared LocalizedResources singleton, so lookups here see the
            // same strings as the other view models.
            Resources = BaseSingleton<LocalizedResources>.Instance;
        }

        [CommandViewModel]
        public void GoDevotionalsPage(object state)
        {
            // Each Go command follows the same order: it navigates first, with null page arguments
            // and true as the second argument, and then calls ToggleMenu once the new page has
            // been requested.
            BaseSingleton<PageManager>.Instance.GoDevotionalsPage(null, true);
            BaseSingleton<PageManager>.Instance.ToggleMenu();
        }

        [CommandViewModel]
        public void GoBookmarksPage(object state)
        {
            BaseSingleton<PageManager>.Instance.GoBookmarksPage(null, true);
            BaseSingleton<PageManager>.Instance.ToggleMenu();
        }

        [CommandViewModel]
        public void GoSubscriptionsPage(object state)
        {
            BaseSingleton<PageManager>.Instance.GoSubscriptionsPage(null, true);
            BaseSingleton<PageManager>.Instance.ToggleMenu();
        }

        [CommandViewModel]
        public void GoProfilePage(object state)
        {
            BaseSingleton<PageManager>.Instance.GoProfilePage(null, true);
            BaseSingleton<PageManager>.Instance.ToggleMenu();
        }

        [CommandViewModel]
        public void GoSettingsPage(object state)
        {
            BaseSingleton<PageManager>.Instance.GoSettingsPage(null, true);
            BaseSingleton<PageManager>.Instance.ToggleMenu();
        }
    }
}
