/*
 * Code-behind for a compiled XAML page whose bindings read from a new LayoutPageMasterViewModel.
 */
using BrilaTra.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrilaTra.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LayoutPageMaster : ContentPage
    {
        public LayoutPageMaster()
        {
            // Set before InitializeComponent so XAML bindings resolve against this view model when
            // first created.
            BindingContext = new LayoutPageMasterViewModel();
            InitializeComponent();
        }
    }
}
