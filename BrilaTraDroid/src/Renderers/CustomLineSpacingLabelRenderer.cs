/*
 * Android renderer for LineSpacingLabel that applies the label's LineSpacing to the native
 * TextView each time the renderer gets a new element. It then calls UpdateLayout so the new text
 * height is measured.
 */
using Android.Content;
using BrilaTra.Library.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Label = Xamarin.Forms.Label;
using Color = Android.Graphics.Color;

[assembly: ExportRenderer(typeof(LineSpacingLabel), typeof(BrilaTra.Droid.Renderers.CustomLineSpacingLabelRenderer))]
namespace BrilaTra.Droid.Renderers
{
    public class CustomLineSpacingLabelRenderer : LabelRenderer
    {
        protected LineSpacingLabel LineSpacingLabel { get; private set; }

        public CustomLineSpacingLabelRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            // A detached renderer has no label to space; a reused one takes its new label.
            if (e.NewElement == null)
            {
                return;
            }
            // The export attribute registers this renderer for LineSpacingLabel, so the element
            // can be cast.
            LineSpacingLabel = (LineSpacingLabel)Element;

            double lineSpacing = LineSpacingLabel.LineSpacing;
            // The first argument adds 1 pixel of extra spacing and the second multiplies the line
            // height, so a LineSpacing of 1.5 gives one and a half times the normal height plus 1
            // pixel.
            Control.SetLineSpacing(1, (float)lineSpacing);

            UpdateLayout();
        }
    }
}
