/*
 * Removes every cookie held by the Android WebView cookie store for the app.
 */
using Android.Webkit;
using BrilaTra.Library.Interfaces;

namespace BrilaTra.Droid.Services
{
    public class ClearCookiesService : IClearCookiesService
    {
        public void Clear()
        {
            CookieManager.Instance.RemoveAllCookie();
        }
    }
}
