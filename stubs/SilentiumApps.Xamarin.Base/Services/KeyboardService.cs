// Stand-in for the maker's base library: the handlers told when the keyboard shows or hides.
using System;
using SilentiumApps.Xamarin.Base.Base;

namespace SilentiumApps.Xamarin.Base.Services
{
    public class KeyboardService : BaseSingleton<KeyboardService>
    {
        private EventHandler keyboardToggle;

        private KeyboardService()
        { }

        public void SetEvent(EventHandler handler)
        {
            keyboardToggle += handler;
        }

        public void ClearKeyboardToggleActions()
        {
            keyboardToggle = null;
        }
    }
}
