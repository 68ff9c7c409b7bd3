/*
 * XAML-compiled content view that creates its own BookmarkDetailViewModel to use as the binding
 * context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrilaTra.ViewModels.Views;

namespace BrilaTra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookmarkDetailView : ContentView
    {
        public BookmarkDetailView()
        {
            // This is assigned before InitializeComponent, so the XAML bindings already see this
            // view model when they are created.
            BindingContext = new BookmarkDetailViewModel();
            InitializeComponent();
        }
    }
}
