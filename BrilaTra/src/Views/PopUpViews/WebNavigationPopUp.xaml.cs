/*
 * Shows a URL in a web view inside a pop-up, clearing cookies before loading it. Navigation events
 * fade a loader in and out, and keyboard show and hide events move the frame's bottom edge up or
 * down.
 */
using System;
using System.Threading.Tasks;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Services;
using BrilaTra.Library.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrilaTra.Views.PopUpViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebNavigationPopUp : ContentView
    {
        #region Properties
        float marginBottom, margin;
        #endregion

        #region Delegates
        public event EventHandler OnClose;
        #endregion

        public WebNavigationPopUp(string url)
        {
            InitializeComponent();

            margin = 20;
            // On Android the bottom margin is 40 rather than 20; KeyboardToggle restores this
            // value when the keyboard hides.
            marginBottom = Device.RuntimePlatform == "Android" ? margin + 20 : margin;
            RootFrame.Margin = new Thickness(margin, margin, margin, marginBottom);

            // Runs before Source is assigned, so the page is requested after cookies are cleared.
            DependencyService.Get<IClearCookiesService>().Clear();
            webView.Source = url;

            BaseSingleton<KeyboardService>.Instance.SetEvent(KeyboardToggle);
        }

        public void Show()
        {
            popup.Show(false);
        }

        async void OnClosePopUpTapped(object sender, EventArgs e)
        {
            await closeButton.FadeTo(.5, 50, Easing.Linear);
            await closeButton.FadeTo(1, 50, Easing.Linear);
            popup.Close();
        }

        async void WebViewNavigating(object sender, WebNavigatingEventArgs e)
        {
            loader.IsLoading = true;
            loader.IsVisible = true;
            await loader.FadeTo(1, 250);
        }

        async void WebViewNavigated(object sender, WebNavigatedEventArgs e)
        {
            // The loader stays up one second after navigation ends, then fades out over 250 ms
            // before being hidden.
            await Task.Delay(1000);
            await loader.FadeTo(0, 250);
            loader.IsLoading = false;
            loader.IsVisible = false;
        }

        void KeyboardToggle(object sender, EventArgs args)
        {
            // The keyboard service passes the shown or hidden flag as the sender.
            var isToggled = (bool)sender;

            if (isToggled)
            {
                // When the keyboard is shown the bottom margin grows by 160, for example 40 to 200
                // on Android or 20 to 180 elsewhere.
                RootFrame.Margin = new Thickness(margin, margin, margin, marginBottom + 160);
                return;
            }

            RootFrame.Margin = new Thickness(margin, margin, margin, marginBottom);
        }
    }
}
