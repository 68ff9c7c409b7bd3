/*
 * A view model for the bookmark popup that only exposes the shared localized string resources,
 * taken from a single shared instance when it is constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrilaTra.Resources;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Popup;
using SilentiumApps.Xamarin.Base.Services;
using SilentiumApps.Xamarin.Base.Interfaces;

namespace BrilaTra.Views.PopUpViews
{
	public class BookmarkPopUpViewModel : BaseViewModel
	{
		public LocalizedResources Resources { get; private set; }

		public BookmarkPopUpViewModel()
		{
			Resources = BaseSingleton<LocalizedResources>.Instance;
		}
	}
}
