// Stand-in for the maker's base library: the signed-in reader's token and id.
namespace SilentiumApps.Xamarin.Base.Support
{
    public class Session
    {
        public string Token { get; set; }

        public int UserId { get; set; }
    }
}
