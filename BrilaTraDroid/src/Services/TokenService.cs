/*
 * Hands the registration token to a callback as its sender: at once if MainActivity.TOKEN already
 * holds one, otherwise by subscribing the callback to FirebaseService.OnCreateToken for later
 * tokens.
 */
using System;
using BrilaTra.Library.Interfaces;

namespace BrilaTra.Droid.Services
{
    public class TokenService : ITokenService
    {
        public void Token(EventHandler OnTokenRefresh)
        {
            if (string.IsNullOrEmpty(MainActivity.TOKEN))
            {
                FirebaseService.OnCreateToken += OnTokenRefresh;
            } else
            {
                OnTokenRefresh(MainActivity.TOKEN, EventArgs.Empty);
            }
        }
    }
}
