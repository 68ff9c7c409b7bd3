/*
 * Android renderer for CustomSwitch that tints the native switch. The thumb is always multiplied
 * with white; while checked, the track takes the element's OnColor, and while unchecked it gets
 * back the color filter it had when the element was attached. OnElementChanged records the color
 * and that filter and subscribes OnCheckedChange. OnCheckedChange repaints on each toggle and
 * copies the checked state back into the Forms element's IsToggled.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using BrilaTra.Library.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomSwitch), typeof(BrilaTra.Droid.Renderers.CustomSwitchRenderer))]
namespace BrilaTra.Droid.Renderers
{
    public class CustomSwitchRenderer : SwitchRenderer
    {
        /// <summary>
        /// The element whose IsToggled the handler keeps in step with the native switch.
        /// </summary>
        Xamarin.Forms.Switch OriginElement;

        Android.Graphics.Color trackColor;
        /// <summary>
        /// The track's filter as found when the element attached, put back whenever the switch
        /// turns off.
        /// </summary>
        ColorFilter trackDefaultColor;

        readonly Android.Graphics.Color whiteColor = new Android.Graphics.Color(255, 255, 255);

        public CustomSwitchRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// Control is null here if the renderer never got a native view.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (Control != null)
            {
                Control.CheckedChange -= OnCheckedChange;
            }
            base.Dispose(disposing);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Switch> e)
        {
            base.OnElementChanged(e);

            // A detached renderer has no new element to follow.
            if (Control != null && e.NewElement != null)
            {
                OriginElement = e.NewElement;
                trackColor = e.NewElement.OnColor.ToAndroid();
                trackDefaultColor = Control.TrackDrawable.ColorFilter;


                // Paints the initial state; the unchecked branch leaves the track as it is, since
                // its filter was just captured.
                if (Control.Checked)
                {
                    Control.ThumbDrawable.SetColorFilter(whiteColor, Android.Graphics.PorterDuff.Mode.Multiply);
                    Control.TrackDrawable.SetColorFilter(trackColor, Android.Graphics.PorterDuff.Mode.DstAtop);
                }
                else
                {
                    Control.ThumbDrawable.SetColorFilter(whiteColor, Android.Graphics.PorterDuff.Mode.Multiply);
                }


                // Subscribed once however often the element changes; Dispose removes the handler.
                Control.CheckedChange -= OnCheckedChange;
                Control.CheckedChange += OnCheckedChange;

            }
        }

        private void OnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (Control.Checked)
            {
                Control.ThumbDrawable.SetColorFilter(whiteColor, Android.Graphics.PorterDuff.Mode.Multiply);
                Control.TrackDrawable.SetColorFilter(trackColor, Android.Graphics.PorterDuff.Mode.DstAtop);
            }
            else
            {
                Control.ThumbDrawable.SetColorFilter(whiteColor, Android.Graphics.PorterDuff.Mode.Multiply);
                Control.TrackDrawable.SetColorFilter(trackDefaultColor);
            }

            // Writes the native state back so bindings on IsToggled see the change.
            OriginElement.IsToggled = Control.Checked;
        }
    }
}
