using System;

namespace BrilaTra.Library.Interfaces
{
    /// <summary>
    /// The platform's push token; the handler gets the token as its sender, now or once it arrives.
    /// </summary>
    public interface ITokenService
    {
        void Token(EventHandler OnTokenRefresh);
    }
}
