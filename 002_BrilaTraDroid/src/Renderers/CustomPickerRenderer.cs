using Android.Content;
using Android.Graphics.Drawables;
using BrilaTra.Library.Controls;
using Xamarin.Forms.Platform.Android.AppCompat;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CustomPickerRenderer), typeof(BrilaTra.Droid.Renderers.CustomPickerRenderer))]
namespace BrilaTra.Droid.Renderers
{
    /// <summary>
    /// The export registers this renderer against its own type, so it replaces no Picker rendering
    /// unless that type is a rendered element.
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
