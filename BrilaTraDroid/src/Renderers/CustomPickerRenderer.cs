using Android.Content;
using Android.Graphics.Drawables;
using Xamarin.Forms.Platform.Android.AppCompat;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Picker), typeof(BrilaTra.Droid.Renderers.CustomPickerRenderer))]
namespace BrilaTra.Droid.Renderers
{
    /// <summary>
    /// Registered for every Xamarin.Forms Picker, such as the one inside PickerControl, so each
    /// picker draws without the native underline.
    /// </summary>
    public class CustomPickerRenderer : PickerRenderer
    {
        public CustomPickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Picker> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                // Drops the native underline background and the padding it brings.
                Control.Background = null;
                // Left padding is kept so text stays aligned with neighbouring inputs.
                Control.SetPadding(Control.PaddingLeft, 0, 0, 0);
            }

        }


    }
}
