/*
 * Hosts a registration web page in a popup and hands the registration code back to the caller
 * through OnClose. The constructor sets device-specific frame margins, clears cookies, loads the
 * page and registers a keyboard handler. Closing by button raises OnClose with a null sender. When
 * the page redirects with a code, OnClose gets the code string as its sender. Both close paths
 * unregister keyboard actions before closing.
 */
using System;
using System.Threading.Tasks;

using SilentiumApps.Xamarin.Base.Interfaces;
using SilentiumApps.Xamarin.Base.Services;
using SilentiumApps.Xamarin.Base.Base;

using BrilaTra.Library.Interfaces;
using BrilaTra.Library.Support;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrilaTra.Views.PopUpViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationPopUp : ContentView
    {
        private float margin;
        private float marginTop;
        private float marginBottom;

        public event EventHandler OnClose;

        public RegistrationPopUp()
        {
            InitializeComponent();

            var deviceService = DependencyService.Get<IDeviceService>();
            var isIphoneX = deviceService.IsIphoneX();

            margin = 20;
            // iPhone X uses a 40 top margin; Android adds 20 more at the bottom, giving 20/40 on a
            // plain Android device.
            marginTop = isIphoneX ? 40 : 20;
            marginBottom = Device.RuntimePlatform == "Android" ? marginTop + 20 : marginTop;

            RootFrame.Margin = new Thickness(margin, marginTop, margin, marginBottom);

            var clearCookiesService = DependencyService.Get<IClearCookiesService>();
            // Cookies are cleared before the page loads, so no earlier web session carries over.
            clearCookiesService.Clear();

            webView.Source = ConfigValues.RegistrationUrl;
            KeyboardService.Instance.SetEvent(KeyboardToggle);
        }

        public void Show()
        {
            popup.Show(false);
        }

        async void OnClosePopUpTapped(object sender, EventArgs e)
        {
            await closeButton.FadeTo(.5, 50, Easing.Linear);
            await closeButton.FadeTo(1, 50, Easing.Linear);

            OnClose.Invoke(null, EventArgs.Empty);

            // Keyboard actions are cleared before closing so KeyboardToggle no longer changes this
            // frame.
            KeyboardService.Instance.ClearKeyboardToggleActions();
            popup.Close();
        }

        void WebViewNavigating(object sender, WebNavigatingEventArgs e)
        {
            // The length check keeps both Substring calls in range; a 26-character URL gives an
            // empty code.
            if (e.Url != null && e.Url.Length >= 26 && string.Equals(e.Url.Substring(0, 25), $"{ConfigValues.RedirectUrl}?code"))
            {
                // Index 25 is skipped and the code runs from index 26 to the end.
                var code = e.Url.Substring(26, e.Url.Length - 26);

                OnClose.Invoke(code, EventArgs.Empty);

                KeyboardService.Instance.ClearKeyboardToggleActions();
                popup.Close();
            }
        }

        async void WebViewNavigated(object sender, WebNavigatedEventArgs e)
        {
            // The loader stays visible for one second after navigation, then fades over 250 ms.
            await Task.Delay(1000);

            await loader.FadeTo(0, 250);
            loader.IsLoading = false;
            loader.IsVisible = false;
        }

        void KeyboardToggle(object sender, EventArgs args)
        {
            // The sender is a boxed bool: true adds 160 to the bottom margin, and false restores
            // it.
            if ((bool)sender)
                RootFrame.Margin = new Thickness(margin, marginTop, margin, marginBottom + 160);
            else
                RootFrame.Margin = new Thickness(margin, marginTop, margin, marginBottom);
        }
    }
}
