/*
 * Android renderer for CustomEntry that clears the native EditText's background, and with it the
 * underline. Once both the native control and the element exist, it also zeroes the top, right and
 * bottom padding and keeps the left padding.
 */
using Android.Content;
using Android.Graphics.Drawables;
using BrilaTra.Library.Controls;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CustomEntry), typeof(BrilaTra.Droid.Renderers.CustomEntryRenderer))]
namespace BrilaTra.Droid.Renderers
{
    public class CustomEntryRenderer : EntryRenderer
    {
        public CustomEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            base.OnElementChanged(e);
            if (Control != null && Element != null)
            {
                Control.Background = null;
                Control.SetPadding(Control.PaddingLeft, 0, 0, 0);
            }
        }
    }
}
