using System;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Services;
using BrilaTra.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrilaTra.Views.PopUpViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuthorPopUp : ContentView
    {
        public AuthorPopUp(AuthorModel author)
        {
            InitializeComponent();

            // The loader's IsLoading bindings resolve against this view model.
            popup.BindingContext = new BookmarkPopUpViewModel();

            var margin = 0f;

            // Adds 20 to the top margin only when the device service reports an iPhone X style
            // screen, so the close button and name stay clear of the notch; other devices keep the
            // plain margin at the top.
            var hasBarSafeInset = BaseSingleton<DeviceService>.Instance.IsIphoneX();

            var androidBottomMargin = margin + 20;

            // Only Android gets a bottom margin, 20 (margin + 20).
            var bottomMargin = Device.RuntimePlatform == Device.Android ? androidBottomMargin : margin;
            
            root.Margin = new Thickness(margin, margin + (hasBarSafeInset ? 20 : 0), margin, bottomMargin);

            AuthorNameLabel.Text = author.Name;
            AuthorDescriptionLabel.Text = author.FormattedBioText;
        }

        public void Show()
        {
            popup.Show(false);
        }

        private void OnCloseButtonTapped(object sender, EventArgs e)
        {
            popup.Close();
        }
    }
}
