// Stand-in for the maker's base library: a plain label.
using Xamarin.Forms;

namespace SilentiumApps.Xamarin.Base.Controls
{
    public class LabelControl : Label
    {
    }
}
