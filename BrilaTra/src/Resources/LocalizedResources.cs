/*
 * Serves localized strings from the assembly's embedded "BrilaTra.Resources.Resource" resources
 * through a string indexer, in a culture held by the instance. Init must run before any lookup,
 * since it creates the resource manager and subscribes to "CultureChanged" messages; each such
 * message replaces the held culture and tells bindings that the indexed values changed.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using Xamarin.Forms;
using static System.Reflection.IntrospectionExtensions;

namespace BrilaTra.Resources
{
    public class LocalizedResources : SilentiumApps.Xamarin.Base.Base.BaseSingleton<LocalizedResources>, INotifyPropertyChanged
    {
        private const string DEFAULT_LANGUAGE = "en";

        private ResourceManager ResourceManager;

        private CultureInfo CurrentCultureInfo;

        private LocalizedResources()
        { }

        public string this[string key]
        {
            get
            {
                // GetString returns null for an unknown key and falls back to parent-culture
                // resources when the held culture lacks the key.
                return ResourceManager.GetString(key, CurrentCultureInfo);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sets only the process-wide default cultures for new threads; the indexer's culture
        /// changes through OnCultureChanged.
        /// </summary>
        public void ChangeCulture(string culture)
        {
            var newCulture = new CultureInfo(culture);

            CultureInfo.DefaultThreadCurrentCulture = newCulture;
            CultureInfo.DefaultThreadCurrentUICulture = newCulture;
        }

        private void OnCultureChanged(object s, string culture)
        {
            CurrentCultureInfo = new CultureInfo(culture);

            // "Item" is the property name that bindings use for an indexer, so every bound key is
            // read again.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item"));
        }

        public void Init(string culture)
        {
            CurrentCultureInfo = new CultureInfo(culture);

            ResourceManager = new ResourceManager("BrilaTra.Resources.Resource", typeof(LocalizedResources).GetTypeInfo().Assembly);

            // The message argument is the culture name that OnCultureChanged passes to
            // CultureInfo.
            MessagingCenter.Subscribe<object, string>(this, "CultureChanged", OnCultureChanged);

            CultureInfo.DefaultThreadCurrentCulture = CurrentCultureInfo;
            CultureInfo.DefaultThreadCurrentUICulture = CurrentCultureInfo;
        }
    }
}
