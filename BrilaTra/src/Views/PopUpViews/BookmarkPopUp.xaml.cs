/*
 * Shows a popup for editing a bookmark's note. The constructor loads the existing note, sets the
 * popup's binding context and margins, and registers a keyboard handler. Saving writes the note
 * and current time to the model, raises OnClose with the model, clears keyboard actions and
 * closes. The close button only fades, clears keyboard actions and closes, without saving.
 */
using System;
using BrilaTra.Models;
using SilentiumApps.Xamarin.Base.Popup;
using BrilaTra.Library.Controls;
using SilentiumApps.Xamarin.Base.Services;
using SilentiumApps.Xamarin.Base.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BrilaTra.Views.PopUpViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookmarkPopUp : Xamarin.Forms.ContentView
    {

        BookmarkModel Model;
        float margin;
        float marginBottom;

        public BookmarkPopUp(BookmarkModel bookmark)
        {
            Model = bookmark;
            InitializeComponent();
            popup.BindingContext = new BookmarkPopUpViewModel();
            margin = 50;
            // Bottom margin is 50+20+30=100 on Android, otherwise 50+30=80.
            marginBottom = Device.RuntimePlatform == Device.Android ? margin + 20 : margin;
            marginBottom += 30;
            RootFrame.Margin = new Thickness(margin, margin + 30, margin, marginBottom);
            BaseSingleton<KeyboardService>.Instance.SetEvent(new EventHandler(KeyboardToggle));
            editor.Text = (!string.IsNullOrEmpty(Model.Note)) ? Model.Note : "";
        }

        public event EventHandler OnClose;


        public void Show()
        {
            popup.Show(false);
        }

        void OnSaveTapped(object sender, EventArgs e)
        {
            Model.Note = editor.Text;
            Model.Date = DateTime.Now;
            // The edited bookmark is passed as the sender, so subscribers receive it.
            OnClose(Model, EventArgs.Empty);
            BaseSingleton<KeyboardService>.Instance.ClearKeyboardToggleActions();
            popup.Close();
        }

        async void OnClosePopUpTapped(object sender, EventArgs e)
        {
            await closeButton.FadeTo(0.5, 50);
            await closeButton.FadeTo(1, 50);
            BaseSingleton<KeyboardService>.Instance.ClearKeyboardToggleActions();
            popup.Close();
        }

        void KeyboardToggle(object sender, EventArgs args)
        {
            // Sender is a boxed bool; when true the bottom grows to 230 on Android (210 elsewhere)
            // and the top shrinks by 30.
            if ((bool)sender)
            {
                RootFrame.Margin = new Thickness(margin, margin, margin, marginBottom + 130);
            }
            else
            {
                // Restores the constructor's margins.
                RootFrame.Margin = new Thickness(margin, margin + 30, margin, marginBottom);
            }
        }
    }
}
