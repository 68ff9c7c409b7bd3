// Stand-in for the maker's base library: a loading indicator.
using Xamarin.Forms;

namespace SilentiumApps.Xamarin.Base.Controls
{
    public class LoadingControl : ContentView
    {
        public static readonly BindableProperty PointColorProperty = BindableProperty.Create(nameof(PointColor), typeof(Color), typeof(LoadingControl), Color.Default);
        public static readonly BindableProperty IsLoadingProperty = BindableProperty.Create(nameof(IsLoading), typeof(bool), typeof(LoadingControl), false);

        public LoadingControl()
        {
            var indicator = new ActivityIndicator { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            indicator.SetBinding(ActivityIndicator.ColorProperty, new Binding(nameof(PointColor), source: this));
            indicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding(nameof(IsLoading), source: this));
            Content = indicator;
        }

        public Color PointColor
        {
            get { return (Color)GetValue(PointColorProperty); }
            set { SetValue(PointColorProperty, value); }
        }

        public bool IsLoading
        {
            get { return (bool)GetValue(IsLoadingProperty); }
            set { SetValue(IsLoadingProperty, value); }
        }
    }
}
