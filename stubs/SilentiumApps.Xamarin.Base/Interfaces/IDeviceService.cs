// Stand-in for the maker's base library: the platform's device facts.
namespace SilentiumApps.Xamarin.Base.Interfaces
{
    public interface IDeviceService
    {
        bool IsIphoneX();
    }
}
