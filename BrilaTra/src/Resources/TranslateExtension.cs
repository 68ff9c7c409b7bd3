/*
 * A XAML markup extension that looks up Text as a key in this assembly's resources, in the culture
 * named by DataManager's AppLanguage. Each constructed instance sets the process-wide default
 * cultures and the Resource class's culture. ProvideValue then reads from one shared
 * ResourceManager.
 */
using System;
using System.Globalization;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrilaTra.Library.Managers;
using System.Reflection;
using SilentiumApps.Xamarin.Base.Base;


namespace BrilaTra.Resources
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        /// <summary>
        /// Id del archivo .resx
        /// </summary>
        const string ResourceId = "BrilaTra.Resources.Resource";

        /// <summary>
        /// Info de la cultura
        /// </summary>
        CultureInfo CultureInfo => new CultureInfo(BaseSingleton<DataManager>.Instance.AppLanguage);

        /// <summary>
        /// Impresion del texto
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public TranslateExtension()
        {
            // CultureInfo builds a new instance from AppLanguage on every read, so a changed
            // language applies from the next extension constructed.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo;
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo;
            Resource.Culture = CultureInfo;
        }

        /// <summary>
        /// Created on first use and shared by all instances.
        /// </summary>
        static readonly Lazy<ResourceManager> ResMgr = new Lazy<ResourceManager>(() => new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly));

        /// <summary>
        /// Acquisicion de la variable
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <returns></returns>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // A null key returns an empty string instead of being looked up.
            if (Text == null)
                return "";

            var translation = ResMgr.Value.GetString(Text, CultureInfo);
            // A missing key gives null, so the key itself is shown; for example, Text "Save" with
            // no entry displays "Save".
            if (translation == null)
            {
                translation = Text;
            }
            return translation;
        }
        
    }

}
