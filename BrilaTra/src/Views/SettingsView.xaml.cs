/*
 * Compiled XAML content view whose bindings resolve against a SettingsViewModel instance it
 * creates itself.
 */
using BrilaTra.ViewModels.Views;
using Xamarin.Forms;

using Xamarin.Forms.Xaml;

namespace BrilaTra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsView : ContentView
    {
        public SettingsView()
        {
            // The context is assigned before the XAML loads, so bindings created by
            // InitializeComponent resolve against this view model.
            BindingContext = new SettingsViewModel();

            InitializeComponent();
        }
    }
}
