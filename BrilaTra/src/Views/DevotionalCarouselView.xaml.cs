namespace BrilaTra.Views
{
    using System.Net.Http;
    using System.Net.Http.Headers;
    using CarouselView.FormsPlugin.Abstractions;
    using Newtonsoft.Json;
    using SilentiumApps.Xamarin.Base.Controls;
    using BrilaTra.Models;
    using BrilaTra.ViewModels.Views;
    using BrilaTra.Views;
    using Xamarin.Forms;

    public partial class DevotionalCarouselView : ContentView
    {
        #region Constructor

        public DevotionalCarouselView()
        {
            // Each instance creates its own view model, and every XAML binding resolves against
            // it, including the OnChangePage command and the devotionals_emptydata text;
            // Position writes page changes back to CarouselPositon.
            this.BindingContext = new DevotionalCarouselViewModel();
            this.InitializeComponent();
        }
        #endregion
    }
}
