/*
 * Shows a popup listing the scripture verses of one devotion, titled with its reading reference.
 * The constructor sets insets for the platform, and Show opens the popup and then fills it. Verses
 * are fetched one at a time from DataManager and added as labels while a loader is shown.
 */
using System;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Services;
using BrilaTra.Library.Managers;
using BrilaTra.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrilaTra.Views.PopUpViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ScripturePopUp : ContentView
    {
        DevotionModel Model;

        public ScripturePopUp(DevotionModel devotion)
        {
            Model = devotion;
            InitializeComponent();
            popup.BindingContext = new BookmarkPopUpViewModel();

            var margin = 0;
            var hasNotch = BaseSingleton<DeviceService>.Instance.IsIphoneX();
            // Only Android gets a bottom inset of 20; other platforms keep 0.
            var bottomMargin = Device.RuntimePlatform == "Android" ? margin + 20f : margin;

            // On a notched iPhone this gives a top of 20 and a bottom of 0.
            root.Margin = new Thickness(margin, margin + (hasNotch ? 20 : 0), margin, bottomMargin);
            TitleLabel.Text = devotion.ReadingReference;
        }

        public void Show()
        {
            popup.Show(false);
            // Init is async void, so Show returns while verses are still loading.
            Init();
        }

        private async void Init()
        {
            loader.IsVisible = true;
            loader.IsLoading = true;

            if (Model != null && Model.ReadingVerseIds != null && Model.ReadingVerseIds.Count > 0)
            {
                // Each fetch is awaited in turn, so labels appear in list order.
                foreach (var item in Model.ReadingVerseIds)
                {
                    // A verse that fails to load is skipped, and the loop moves on.
                    try
                    {
                        var scripture = await BaseSingleton<DataManager>.Instance.GetBibleVerse(item);
                        var verse = $"{scripture.Chapter}:{scripture.Verse} {scripture.Text}";

                        scripturesContainer.Children.Add(new Label
                        {
                            TextColor = (Color)Application.Current.Resources["ColorWhite"],
                            FontSize = (double)Application.Current.Resources["Medium"],
                            Text = verse
                        });
                    }
                    catch { }
                }
            }

            // Reached even when there are no verse ids.
            loader.IsVisible = false;
            loader.IsLoading = false;
        }

        private void OnCloseButtonTapped(object sender, EventArgs e)
        {
            popup.Close();
        }
    }
}
