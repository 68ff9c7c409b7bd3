/*
 * Code-behind for a compiled XAML page whose bindings resolve against a new
 * LayoutPageDetailViewModel instance.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrilaTra.ViewModels;

namespace BrilaTra.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LayoutPageDetail : ContentPage
    {
        public LayoutPageDetail()
        {
            // Set before InitializeComponent so bindings find the view model as soon as the XAML
            // loads.
            BindingContext = new LayoutPageDetailViewModel();

            InitializeComponent();
        }

    }
}
