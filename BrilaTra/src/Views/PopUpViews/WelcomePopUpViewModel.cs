/*
 * Gives the welcome pop-up the shared localized strings through its Resources property and holds
 * no other state.
 */
using SilentiumApps.Xamarin.Base.Base;
using BrilaTra.Resources;

namespace BrilaTra.Views.PopUpViews
{
    public class WelcomePopUpViewModel : BaseViewModel
    {
        public LocalizedResources Resources { get; private set; }

        public WelcomePopUpViewModel():base()
        {
            Resources = BaseSingleton<LocalizedResources>.Instance;
        }
    }
}
