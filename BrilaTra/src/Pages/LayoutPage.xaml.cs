/*
 * Hosts a master-detail layout and exposes its master and detail pages, plus their binding
 * contexts, as typed properties. The back button goes to the page manager while the detail view
 * model shows its back button, and otherwise falls back to the platform default.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrilaTra.ViewModels;
using BrilaTra.Managers;
using SilentiumApps.Xamarin.Base.Base;

namespace BrilaTra.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LayoutPage : MasterDetailPage
    {
        public LayoutPageMaster LayoutPageMaster
        {
            get
            {
                return MasterPage;
            }
        }
        public LayoutPageDetail LayoutPageDetail
        {
            get
            {
                return DetailPage;
            }
        }
		public LayoutPageMasterViewModel LayoutPageMasterViewModel
		{
			get
			{
				// A binding context of another type makes this cast throw.
				return (LayoutPageMasterViewModel)MasterPage.BindingContext;
			}
		}
		public LayoutPageDetailViewModel LayoutPageDetailViewModel
		{
			get
			{
				return (LayoutPageDetailViewModel)DetailPage.BindingContext;
			}
		}
        public LayoutPage()
        {
            this.InitializeComponent();
        }
        public void ToggleMenu()
        {
            // Flipping IsPresented opens or closes the master pane.
            IsPresented = !IsPresented;
        }
        protected override bool OnBackButtonPressed()
        {
            if (LayoutPageDetailViewModel.ShowButtonBack)
            {
                PageManager.Instance.GoBack(null);
                // Returning true marks the press as handled, so the platform does not also
                // navigate or exit.
                return true;

            }
            return base.OnBackButtonPressed();
        }
    }
}
