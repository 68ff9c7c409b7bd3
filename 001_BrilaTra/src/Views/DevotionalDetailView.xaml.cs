using BrilaTra.Models;
using BrilaTra.ViewModels.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrilaTra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevotionalDetailView : ContentView
    {
        /// <summary>
        /// Passing no devotion is allowed; the view model is then built with a null devotion.
        /// </summary>
        public DevotionalDetailView(DevotionModel devotional = null)
        {
            // Setting the context before InitializeComponent lets the XAML bindings resolve
            // against it from the start.
            BindingContext = new DevotionalDetailViewModel(devotional);

            InitializeComponent();
        }
    }
}
