using Xamarin.Forms;

namespace BrilaTra.Library.Controls
{
    /// <summary>
    /// A switch whose track takes OnColor; the Android renderer draws it.
    /// </summary>
    public class CustomSwitch : Switch
    {
    }
}
