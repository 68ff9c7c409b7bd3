/*
 * Stacks a CustomEntry over a BoxView one unit high with no spacing, so a coloured line sits
 * directly under the text. Each bindable property is forwarded to the entry by a binding whose
 * source is this control, and LineColor goes to the BoxView. Text is the only property bound both
 * ways, both in its declaration and in the inner binding, so what the reader types flows back to
 * whatever binds Text. The other properties only flow inward.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace BrilaTra.Library.Controls
{
    /// <summary>
    /// An entry over a coloured line.
    /// </summary>
    public class EntryControl : ContentView
    {
        /// <summary>
        /// A TwoWay default means an outer binding to Text writes typed text back without stating a
        /// mode.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(EntryControl), null, BindingMode.TwoWay);
        /// <summary>
        /// Defaults to a text size of 14; the colours fall back to the platform's defaults.
        /// </summary>
        public static readonly BindableProperty CustomTextSizeProperty = BindableProperty.Create(nameof(CustomTextSize), typeof(double), typeof(EntryControl), 14d);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(EntryControl), Color.Default);
        public static readonly BindableProperty LineColorProperty = BindableProperty.Create(nameof(LineColor), typeof(Color), typeof(EntryControl), Color.Default);
        public static readonly BindableProperty CustomPlaceholderProperty = BindableProperty.Create(nameof(CustomPlaceholder), typeof(string), typeof(EntryControl));
        public static readonly BindableProperty CustomPlaceholderTextColorProperty = BindableProperty.Create(nameof(CustomPlaceholderTextColor), typeof(Color), typeof(EntryControl), Color.Default);
        public static readonly BindableProperty CustomTextAlignmentProperty = BindableProperty.Create(nameof(CustomTextAlignment), typeof(TextAlignment), typeof(EntryControl), TextAlignment.Start);
        public static readonly BindableProperty ReturnTypeProperty = BindableProperty.Create(nameof(ReturnType), typeof(ReturnType), typeof(EntryControl), ReturnType.Default);
        public static readonly BindableProperty ReturnCommandProperty = BindableProperty.Create(nameof(ReturnCommand), typeof(ICommand), typeof(EntryControl));

        public EntryControl()
        {
            // Using CustomEntry means the BoxView below is the only line that is drawn.
            var entry = new CustomEntry();
            // This binding must also be two-way. A one-way binding would leave Text unchanged as
            // the reader types.
            entry.SetBinding(Entry.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));
            entry.SetBinding(Entry.FontSizeProperty, new Binding(nameof(CustomTextSize), source: this));
            entry.SetBinding(Entry.TextColorProperty, new Binding(nameof(TextColor), source: this));
            entry.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(CustomPlaceholder), source: this));
            entry.SetBinding(Entry.PlaceholderColorProperty, new Binding(nameof(CustomPlaceholderTextColor), source: this));
            // Only the horizontal alignment of the text is controlled.
            entry.SetBinding(Entry.HorizontalTextAlignmentProperty, new Binding(nameof(CustomTextAlignment), source: this));
            entry.SetBinding(Entry.ReturnTypeProperty, new Binding(nameof(ReturnType), source: this));
            // The entry runs ReturnCommand when the return key is pressed, and the key's look
            // follows ReturnType.
            entry.SetBinding(Entry.ReturnCommandProperty, new Binding(nameof(ReturnCommand), source: this));
            // HeightRequest 1 gives a hairline whose colour comes from LineColor.
            var line = new BoxView { HeightRequest = 1 };
            line.SetBinding(BoxView.ColorProperty, new Binding(nameof(LineColor), source: this));
            // Spacing 0 keeps the line flush against the bottom of the entry.
            Content = new StackLayout { Spacing = 0, Children = { entry, line } };
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public double CustomTextSize
        {
            get { return (double)GetValue(CustomTextSizeProperty); }
            set { SetValue(CustomTextSizeProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }

        public string CustomPlaceholder
        {
            get { return (string)GetValue(CustomPlaceholderProperty); }
            set { SetValue(CustomPlaceholderProperty, value); }
        }

        public Color CustomPlaceholderTextColor
        {
            get { return (Color)GetValue(CustomPlaceholderTextColorProperty); }
            set { SetValue(CustomPlaceholderTextColorProperty, value); }
        }

        public TextAlignment CustomTextAlignment
        {
            get { return (TextAlignment)GetValue(CustomTextAlignmentProperty); }
            set { SetValue(CustomTextAlignmentProperty, value); }
        }

        public ReturnType ReturnType
        {
            get { return (ReturnType)GetValue(ReturnTypeProperty); }
            set { SetValue(ReturnTypeProperty, value); }
        }

        public ICommand ReturnCommand
        {
            get { return (ICommand)GetValue(ReturnCommandProperty); }
            set { SetValue(ReturnCommandProperty, value); }
        }
    }
}
