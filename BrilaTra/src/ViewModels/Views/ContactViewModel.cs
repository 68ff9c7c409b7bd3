/*
 * Backs the contact screen: Load sets the page title, and two commands hand off to the device, one
 * opening the configured help URL and one starting a new email.
 */
using Xamarin.Forms;
using System;
using SilentiumApps.Xamarin.Base.Attributes;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Interfaces;
using BrilaTra.Library.Support;
using BrilaTra.Resources;

namespace BrilaTra.ViewModels.Views
{
    public class ContactViewModel : BaseViewModel, IViewModel
    {
        public LocalizedResources Resources { get; private set; }
        public ContactViewModel() {
            Resources = BaseSingleton<LocalizedResources>.Instance;
        }

        public string TitlePage { get; set; }

        public void Load(BasePageArgs args = null) {
            IsLoading = true;
            TitlePage = Resource.contact_title_text;
            IsLoading = false;
        }

        public void OnBackAction() {
        }

        public void OnNotificationReceived() {
        }

        public void OnResume() {
        }

        public void Refresh(BasePageArgs args = null) {
        }

        [CommandViewModel]
        public void OnSupportTapped(object state) {
            // Device.OpenUri passes the address to the platform, so the help page opens outside
            // the app.
            Device.OpenUri(new Uri(ConfigValues.HelpUrl));
        }

        [CommandViewModel]
        public void OnSupportEmailTapped(object state) {
            // A mailto URI makes the platform open its mail app with the recipient already filled
            // in.
            Device.OpenUri(new Uri("mailto:support@devotional.example"));
        }
    }
}
