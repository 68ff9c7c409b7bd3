// Stand-in for the maker's base library: one sub-view of a page.
using Xamarin.Forms;

namespace SilentiumApps.Xamarin.Base.Controls
{
    public class ViewItem
    {
        public ContentView View { get; set; }
    }
}
