/*
 * Shows a web login page inside a popup and reports the outcome through OnClose. If the web view
 * navigates to a URL that starts with the redirect address plus "?code", the text after it is
 * passed as the event's sender. The close button instead raises OnClose with a null sender. Both
 * paths clear the keyboard toggle actions and then close the popup. The frame margins depend on
 * the platform and device, and grow while the keyboard is shown.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Popup;
using SilentiumApps.Xamarin.Base.Services;
using SilentiumApps.Xamarin.Base.Interfaces;

using BrilaTra.Library.Support;
using BrilaTra.Library.Interfaces;

namespace BrilaTra.Views.PopUpViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginPopUp : ContentView
    {
        float margin;
        float marginTop;
        float marginBottom;
        public event EventHandler OnClose;

		public LoginPopUp()
		{ 
            InitializeComponent();

            var isIphoneX = DependencyService.Get<IDeviceService>().IsIphoneX();
            margin = 20;
            marginTop = isIphoneX ? 40 : 20;
            // Android gets 20 more at the bottom, so a device that is not an iPhone X ends up with
            // top 20 and bottom 40.
            marginBottom = Device.RuntimePlatform == "Android" ? marginTop + 20 : marginTop;
            RootFrame.Margin = new Thickness(margin, marginTop, margin, marginBottom);

            // Clears cookies before the login URL loads, so the page does not start with cookies
            // from an earlier session.
            DependencyService.Get<IClearCookiesService>().Clear();
            webView.Source = ConfigValues.LoginUrl;

            // KeyboardToggle stays registered until one of the close paths clears it.
            BaseSingleton<KeyboardService>.Instance.SetEvent(KeyboardToggle);
        }

        public void Show()
        {
            popup.Show(false);
        }

        async void OnClosePopUpTapped(System.Object sender, System.EventArgs e)
        {
            await closeButton.FadeTo(0.5, 50, Easing.Linear);
            await closeButton.FadeTo(1, 50, Easing.Linear);
            OnClose(null, EventArgs.Empty);
            BaseSingleton<KeyboardService>.Instance.ClearKeyboardToggleActions();
            popup.Close();
        }

        void WebViewNavigating(object sender, WebNavigatingEventArgs e)
        {
            // This only matches when the redirect address plus "?code" is exactly 25 characters
            // long. The code is then taken from index 26 onward, so index 25 is skipped. For
            // example, a 30-character URL yields a 4-character code.
            if (e.Url.Length >= 26 && string.Equals(e.Url.Substring(0, 25), ConfigValues.RedirectUrl + "?code"))
            {
                var code = e.Url.Substring(26, e.Url.Length - 26);
                OnClose(code, EventArgs.Empty);
                BaseSingleton<KeyboardService>.Instance.ClearKeyboardToggleActions();
                popup.Close();
            }
        }

        async void WebViewNavigated(object sender, WebNavigatedEventArgs e)
        { 
            // The loader stays visible for one more second, then fades out over 250 ms.
            await Task.Delay(1000);
            await loader.FadeTo(0, 250);
            loader.IsLoading = false;
            loader.IsVisible = false;
        }

        void KeyboardToggle(object sender, EventArgs args)
        {
            // The keyboard service passes the shown state as the sender. When the keyboard is
            // shown (true), the bottom margin grows by 160.
            if ((bool)sender)
                RootFrame.Margin = new Thickness(margin, marginTop, margin, marginBottom + 160);
            else
                RootFrame.Margin = new Thickness(margin, marginTop, margin, marginBottom);
        }
    }
}
