// Stand-in for the maker's base library: text checks.
using System.Linq;

namespace SilentiumApps.Xamarin.Base.Support
{
    public static class StringAnalyzer
    {
        public static bool HasWhiteSpace(string text)
        {
            return text != null && text.Any(char.IsWhiteSpace);
        }
    }
}
