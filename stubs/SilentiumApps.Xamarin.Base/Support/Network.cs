// Stand-in for the maker's base library: the HTTP calls to the service, with the session token.
using SilentiumApps.Xamarin.Base.Base;

namespace SilentiumApps.Xamarin.Base.Support
{
    public class Network : BaseSingleton<Network>
    {
        private Network()
        { }

        public string Token { get; set; }
    }
}
