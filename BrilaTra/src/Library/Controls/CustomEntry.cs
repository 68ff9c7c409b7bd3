using Xamarin.Forms;

namespace BrilaTra.Library.Controls
{
    /// <summary>
    /// An entry without the platform's underline; the Android renderer draws it.
    /// </summary>
    public class CustomEntry : Entry
    {
    }
}
