// Stand-in for the maker's base library: alerts shown through the current page.
using System;
using SilentiumApps.Xamarin.Base.Base;
using Xamarin.Forms;

namespace SilentiumApps.Xamarin.Base.Managers
{
    public class AlertManager : BaseSingleton<AlertManager>
    {
        private AlertManager()
        { }

        /// <summary>
        /// Shows the alert on the main page; the callback gets the chosen button as a bool sender
        /// (true for accept).
        /// </summary>
        public void ShowAlert(string message, string title, string accept, string cancel = null, EventHandler callback = null)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // An alert raised before any page is shown still needs a page to stand on.
                if (Application.Current.MainPage == null)
                    Application.Current.MainPage = new ContentPage();

                var page = Application.Current.MainPage;
                var accepted = true;
                if (cancel == null)
                    await page.DisplayAlert(title, message, accept);
                else
                    accepted = await page.DisplayAlert(title, message, accept, cancel);

                callback?.Invoke(accepted, EventArgs.Empty);
            });
        }
    }
}
