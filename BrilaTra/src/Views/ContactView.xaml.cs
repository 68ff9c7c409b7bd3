/*
 * Shows the contact page as a compiled-XAML view whose constructor gives each instance its own
 * ContactViewModel as binding context, then loads the XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrilaTra.Views
{
    /// <summary>
    /// View fur die Kontaktseite
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactView : ContentView
    {
        #region -- Public methods --

        /// <summary>
        /// Contructor
        /// </summary>
        public ContactView()
        {
            // Set before InitializeComponent, so bindings declared in the XAML already have this
            // view model as their source when they are created.
            this.BindingContext = new ViewModels.Views.ContactViewModel();

            InitializeComponent();
        }

        #endregion
    }
}
