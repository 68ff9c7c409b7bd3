// Stand-in for the maker's base library: a row of tabs, one per item; a tap runs the command
// with the tab's index.
using System.Collections;
using System.Windows.Input;
using Xamarin.Forms;

namespace SilentiumApps.Xamarin.Base.Controls
{
    public class Tab : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(Tab), propertyChanged: (b, o, n) => ((Tab)b).Build());
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(Tab));
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(Tab), 0, propertyChanged: (b, o, n) => ((Tab)b).Build());
        public static readonly BindableProperty SelectedBackgroundColorProperty = BindableProperty.Create(nameof(SelectedBackgroundColor), typeof(Color), typeof(Tab), Color.Default);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(Tab), Color.Default);

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public Color SelectedBackgroundColor
        {
            get { return (Color)GetValue(SelectedBackgroundColorProperty); }
            set { SetValue(SelectedBackgroundColorProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        private void Build()
        {
            var row = new StackLayout { Orientation = StackOrientation.Horizontal };
            var index = 0;
            foreach (var item in ItemsSource ?? new object[0])
            {
                var tabIndex = index++;
                var label = new Label { Text = item?.ToString(), TextColor = TextColor, Padding = 10 };
                if (tabIndex == SelectedIndex)
                    label.BackgroundColor = SelectedBackgroundColor;
                label.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Command?.Execute(tabIndex)) });
                row.Children.Add(label);
            }
            Content = row;
        }
    }
}
