/*
 * Exposes the shared LocalizedResources singleton to a scripture pop-up through a read-only
 * property set at construction.
 */
using SilentiumApps.Xamarin.Base.Base;
using BrilaTra.Resources;

namespace BrilaTra.Views.PopUpViews
{
    public class ScripturePopUpViewModel : BaseViewModel
    {
        public LocalizedResources Resources { get; private set; }
        public ScripturePopUpViewModel()
        {
            Resources = BaseSingleton<LocalizedResources>.Instance;
        }
    }
}
