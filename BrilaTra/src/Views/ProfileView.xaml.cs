/*
 * Defines a XAML-compiled content view that creates its own fresh view model as its binding
 * context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrilaTra.ViewModels.Views;

namespace BrilaTra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileView : ContentView
    {
        public ProfileView ()
        {
            // Setting this before InitializeComponent lets XAML bindings resolve against the view
            // model as they load.
            BindingContext = new ProfileViewModel();
            InitializeComponent();
        }
    }
}
