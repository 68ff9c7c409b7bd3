using SilentiumApps.Xamarin.Base.Interfaces;

namespace BrilaTra.Droid.Services
{
    public class DeviceService : IDeviceService
    {
        /// <summary>
        /// Android has no iPhone X notch layout, so the pop-ups keep their plain top margin.
        /// </summary>
        public bool IsIphoneX()
        {
            return false;
        }
    }
}
