// Stand-in for the maker's base library: what a screen's view model offers to navigation.
using SilentiumApps.Xamarin.Base.Base;

namespace SilentiumApps.Xamarin.Base.Interfaces
{
    public interface IViewModel
    {
        string TitlePage { get; set; }

        void Load(BasePageArgs args = null);

        void Refresh(BasePageArgs args = null);

        void OnBackAction();

        void OnResume();

        void OnNotificationReceived();
    }
}
