// Stand-in for the maker's base library: a call the service refused, with its message.
using System;

namespace SilentiumApps.Xamarin.Base.Support
{
    public class ServerException : Exception
    {
        public ServerException(string message) : base(message)
        { }
    }
}
