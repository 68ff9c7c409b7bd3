using BrilaTra.Library.Types;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrilaTra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevotionalDetailView : ContentView
    {
        public DevotionalDetailView() => InitializeComponent();

        private DataTemplate CreateTitleItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new Label();
                // A Title of "Psalm 23" shows as "- Psalm 23".
                label.SetBinding(Label.TextProperty, new Binding("Title", stringFormat: "- {0}"));
                label.TextColor = (Color)GetStaticResource("ColorGray");
                label.FontSize = (double)GetStaticResource("Medium");
                return new ViewCell { View = label };
            });
        }

        private object GetStaticResource(string key)
        {
            // Local resources take precedence over app-wide ones. A key found in neither makes the
            // app dictionary's indexer throw.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
