// Stand-in for the maker's base library: asks the platform's IDeviceService.
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Interfaces;
using Xamarin.Forms;

namespace SilentiumApps.Xamarin.Base.Services
{
    public class DeviceService : BaseSingleton<DeviceService>
    {
        private DeviceService()
        { }

        public bool IsIphoneX()
        {
            return DependencyService.Get<IDeviceService>()?.IsIphoneX() ?? false;
        }
    }
}
