/*
 * Builds a Xamarin.Forms view that creates its own subscriptions view model as binding context,
 * then loads its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrilaTra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubscriptionsView : ContentView
    {
        #region Constructor
        public SubscriptionsView()
        {
            // The context is set before InitializeComponent, so the XAML bindings already have it
            // when they are created.
            BindingContext = new ViewModels.Views.SubscriptionsViewModel();
            InitializeComponent();
        }
        #endregion
    }
}
