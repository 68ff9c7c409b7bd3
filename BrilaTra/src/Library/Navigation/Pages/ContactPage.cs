/*
 * Contact page that takes the shared view from ViewContainer.Instance.Contact and keeps default
 * navigation.
 */
using SilentiumApps.Xamarin.Base.Base;

namespace BrilaTra.Library.Navigation.Pages { 
	public class ContactPage : BasePage { 
		public ContactPage() : base() {
            this.CurrentView = ViewContainer.Instance.Contact;
		}
	} 
}
