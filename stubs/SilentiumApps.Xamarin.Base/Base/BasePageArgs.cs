// Stand-in for the maker's base library: the base of the arguments handed between pages.
namespace SilentiumApps.Xamarin.Base.Base
{
    public class BasePageArgs
    {
    }
}
