/*
 * Devotional detail page using the shared view from ViewContainer; navigation keeps BasePage's
 * defaults.
 */
using SilentiumApps.Xamarin.Base.Base;

namespace BrilaTra.Library.Navigation.Pages { 
	public class DevotionalDetailPage : BasePage { 
		public DevotionalDetailPage() : base() {
            this.CurrentView = ViewContainer.Instance.DevotionalDetail;
		}
	} 
}
