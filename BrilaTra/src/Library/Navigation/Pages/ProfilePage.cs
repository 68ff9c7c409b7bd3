/*
 * Profile page showing ViewContainer.Instance.Profile, with BasePage's default navigation.
 */
using SilentiumApps.Xamarin.Base.Base;

namespace BrilaTra.Library.Navigation.Pages { 
	public class ProfilePage : BasePage { 
		public ProfilePage() : base() {
            this.CurrentView = ViewContainer.Instance.Profile;
		}
	} 
}
