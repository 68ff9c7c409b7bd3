/*
 * Xamarin.Forms page that creates its own view model and tells it to load every time the page
 * appears.
 */
namespace BrilaTra.Pages
{
	[global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class FirstProfilePage : global::Xamarin.Forms.ContentPage
	{

        public FirstProfilePage()
        {
            // Set before InitializeComponent, so the XAML bindings start out against this view
            // model.
            this.BindingContext = new ViewModels.Pages.FirstProfilePageViewModel();
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (this.BindingContext as ViewModels.Pages.FirstProfilePageViewModel).Load();
        }
    }
}
