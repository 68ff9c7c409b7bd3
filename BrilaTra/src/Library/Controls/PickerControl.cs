/*
 * Hosts a single Picker and forwards this control's bindable properties to it through bindings
 * whose source is the control. ItemSelected is declared two-way and its inner binding to
 * SelectedItem is two-way too, so a pick updates the outer model and a model change moves the
 * picker. CustomPlaceholder becomes the picker's title, coloured by CustomPlaceholderTextColor.
 * The remaining properties only flow inward.
 */
using System.Collections;
using Xamarin.Forms;

namespace BrilaTra.Library.Controls
{
    /// <summary>
    /// A picker over ItemSource; ItemSelected is the chosen item, both ways.
    /// </summary>
    public class PickerControl : ContentView
    {
        /// <summary>
        /// Typed as IList to match Picker.ItemsSource, which the binding below feeds it into.
        /// </summary>
        public static readonly BindableProperty ItemSourceProperty = BindableProperty.Create(nameof(ItemSource), typeof(IList), typeof(PickerControl));
        /// <summary>
        /// A TwoWay default lets an outer binding receive the reader's pick without stating a mode.
        /// </summary>
        public static readonly BindableProperty ItemSelectedProperty = BindableProperty.Create(nameof(ItemSelected), typeof(object), typeof(PickerControl), null, BindingMode.TwoWay);
        public static readonly BindableProperty CustomPlaceholderProperty = BindableProperty.Create(nameof(CustomPlaceholder), typeof(string), typeof(PickerControl));
        /// <summary>
        /// Defaults to a text size of 14; the colours fall back to the platform's defaults.
        /// </summary>
        public static readonly BindableProperty CustomTextSizeProperty = BindableProperty.Create(nameof(CustomTextSize), typeof(double), typeof(PickerControl), 14d);
        public static readonly BindableProperty CustomPlaceholderTextColorProperty = BindableProperty.Create(nameof(CustomPlaceholderTextColor), typeof(Color), typeof(PickerControl), Color.Default);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(PickerControl), Color.Default);

        public PickerControl()
        {
            var picker = new Picker();
            picker.SetBinding(Picker.ItemsSourceProperty, new Binding(nameof(ItemSource), source: this));
            // This binding must stay two-way, or the reader's choice would never reach
            // ItemSelected.
            picker.SetBinding(Picker.SelectedItemProperty, new Binding(nameof(ItemSelected), BindingMode.TwoWay, source: this));
            // The placeholder text is shown as the picker's Title.
            picker.SetBinding(Picker.TitleProperty, new Binding(nameof(CustomPlaceholder), source: this));
            picker.SetBinding(Picker.FontSizeProperty, new Binding(nameof(CustomTextSize), source: this));
            picker.SetBinding(Picker.TitleColorProperty, new Binding(nameof(CustomPlaceholderTextColor), source: this));
            picker.SetBinding(Picker.TextColorProperty, new Binding(nameof(TextColor), source: this));
            Content = picker;
        }

        public IList ItemSource
        {
            get { return (IList)GetValue(ItemSourceProperty); }
            set { SetValue(ItemSourceProperty, value); }
        }

        public object ItemSelected
        {
            get { return GetValue(ItemSelectedProperty); }
            set { SetValue(ItemSelectedProperty, value); }
        }

        public string CustomPlaceholder
        {
            get { return (string)GetValue(CustomPlaceholderProperty); }
            set { SetValue(CustomPlaceholderProperty, value); }
        }

        public double CustomTextSize
        {
            get { return (double)GetValue(CustomTextSizeProperty); }
            set { SetValue(CustomTextSizeProperty, value); }
        }

        public Color CustomPlaceholderTextColor
        {
            get { return (Color)GetValue(CustomPlaceholderTextColorProperty); }
            set { SetValue(CustomPlaceholderTextColorProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }
    }
}
