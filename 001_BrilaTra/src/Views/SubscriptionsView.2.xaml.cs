using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrilaTra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubscriptionsView : ContentView
    {
        public SubscriptionsView()
        {
            // Must run first; named XAML elements stay null until this loads them.
            InitializeComponent();
        }
    }
}
