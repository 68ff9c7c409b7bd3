/*
 * Wraps a transparent Button in a ContentView and forwards each bindable property to it through
 * bindings whose source is the control itself, so setting or binding a property on the control
 * restyles the inner button. Because the button is transparent, the ContentView's own background
 * is what shows behind the text. A tap on the inner button raises the control's Clicked event and
 * then executes Command if it allows it.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace BrilaTra.Library.Controls
{
    /// <summary>
    /// A rounded button: a tap raises Clicked and runs Command.
    /// </summary>
    public class ButtonControl : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(ButtonControl));
        /// <summary>
        /// Defaults are 14 for the text size and 0 for the corner radius; the colour and attributes
        /// fall back to the platform's defaults.
        /// </summary>
        public static readonly BindableProperty TextSizeProperty = BindableProperty.Create(nameof(TextSize), typeof(double), typeof(ButtonControl), 14d);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(ButtonControl), Color.Default);
        public static readonly BindableProperty TextAttributeProperty = BindableProperty.Create(nameof(TextAttribute), typeof(FontAttributes), typeof(ButtonControl), FontAttributes.None);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(int), typeof(ButtonControl), 0);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ButtonControl));
        public static readonly BindableProperty ContentHorizontalOptionsProperty = BindableProperty.Create(nameof(ContentHorizontalOptions), typeof(LayoutOptions), typeof(ButtonControl), LayoutOptions.Fill);

        public event EventHandler Clicked;

        public ButtonControl()
        {
            // The button paints no background of its own.
            var button = new Button { BackgroundColor = Color.Transparent };
            button.SetBinding(Button.TextProperty, new Binding(nameof(Text), source: this));
            button.SetBinding(Button.FontSizeProperty, new Binding(nameof(TextSize), source: this));
            button.SetBinding(Button.TextColorProperty, new Binding(nameof(TextColor), source: this));
            button.SetBinding(Button.FontAttributesProperty, new Binding(nameof(TextAttribute), source: this));
            button.SetBinding(Button.CornerRadiusProperty, new Binding(nameof(CornerRadius), source: this));
            // This binding positions the inner button within this view; it does not change how the
            // control is laid out in its parent.
            button.SetBinding(HorizontalOptionsProperty, new Binding(nameof(ContentHorizontalOptions), source: this));
            // Mirroring IsEnabled means disabling the control also stops taps from reaching the
            // handler below.
            button.SetBinding(IsEnabledProperty, new Binding(nameof(IsEnabled), source: this));
            button.Clicked += (s, e) =>
            {
                // Clicked is raised whatever Command's state is, and its sender is this control
                // rather than the inner button.
                Clicked?.Invoke(this, EventArgs.Empty);
                // A null Command gives null, which is not equal to true, so nothing runs. The
                // command always gets a null parameter.
                if (Command?.CanExecute(null) == true)
                    Command.Execute(null);
            };
            Content = button;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public double TextSize
        {
            get { return (double)GetValue(TextSizeProperty); }
            set { SetValue(TextSizeProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public FontAttributes TextAttribute
        {
            get { return (FontAttributes)GetValue(TextAttributeProperty); }
            set { SetValue(TextAttributeProperty, value); }
        }

        public int CornerRadius
        {
            get { return (int)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public LayoutOptions ContentHorizontalOptions
        {
            get { return (LayoutOptions)GetValue(ContentHorizontalOptionsProperty); }
            set { SetValue(ContentHorizontalOptionsProperty, value); }
        }
    }
}
