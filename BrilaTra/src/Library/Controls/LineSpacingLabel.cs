using Xamarin.Forms;

namespace BrilaTra.Library.Controls
{
    /// <summary>
    /// A label whose LineSpacing multiplies the line height; the Android renderer applies it.
    /// </summary>
    public class LineSpacingLabel : Label
    {
        public static readonly BindableProperty LineSpacingProperty = BindableProperty.Create(nameof(LineSpacing), typeof(double), typeof(LineSpacingLabel), 1d);

        public double LineSpacing
        {
            get { return (double)GetValue(LineSpacingProperty); }
            set { SetValue(LineSpacingProperty, value); }
        }
    }
}
