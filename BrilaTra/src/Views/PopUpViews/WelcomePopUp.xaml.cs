/*
 * Shows a popup bound to a fresh view model; tapping close raises OnClose, then closes it.
 */
using System;
using SilentiumApps.Xamarin.Base.Popup;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrilaTra.Views.PopUpViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelcomePopUp : ContentView
    {
        float marginBottom;

        #region Events

        public event EventHandler OnClose;

        #endregion Events

        public WelcomePopUp()
        {
            InitializeComponent();

            popup.BindingContext = new WelcomePopUpViewModel();

            // Android gets a 40-unit bottom margin, other platforms 20.
            marginBottom = Device.RuntimePlatform == "Android" ? 40 : 20;
            RootFrame.Margin = new Thickness(0, 0, 0, marginBottom);
        }

        public void Show()
        {
            popup.Show(false);
        }

        void OnClosePopUpTapped(object sender, EventArgs e)
        {
            // Handlers receive true as sender, not this view, and they run before the popup
            // closes.
            OnClose?.Invoke(true, EventArgs.Empty);
            popup.Close();
        }
    }
}
