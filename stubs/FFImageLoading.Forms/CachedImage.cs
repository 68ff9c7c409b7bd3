// Stand-in for FFImageLoading.Forms: an image view with the placeholders and retry settings the
// app sets.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public int RetryCount { get; set; }

        public int RetryDelay { get; set; }

        public ImageSource LoadingPlaceholder { get; set; }

        public ImageSource ErrorPlaceholder { get; set; }
    }
}
