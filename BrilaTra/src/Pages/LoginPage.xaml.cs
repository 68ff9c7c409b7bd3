namespace BrilaTra.Pages {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class LoginPage : global::Xamarin.Forms.ContentPage {
        
        public LoginPage() {
            this.BindingContext = new BrilaTra.ViewModels.LoginPageViewModel();
            this.InitializeComponent();
        }
        
        protected override void OnAppearing() {
            base.OnAppearing();
            (this.BindingContext as BrilaTra.ViewModels.LoginPageViewModel).ClearData();
        }
    }
}
