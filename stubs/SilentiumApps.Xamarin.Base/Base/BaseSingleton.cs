// Stand-in for the maker's base library: one lazily built instance per type.
using System;
using System.Threading;

namespace SilentiumApps.Xamarin.Base.Base
{
    public abstract class BaseSingleton<T> where T : class
    {
        private static readonly Lazy<T> instance = new Lazy<T>(() => (T)Activator.CreateInstance(typeof(T), true), LazyThreadSafetyMode.PublicationOnly);

        /// <summary>
        /// Built on first read with the type's own (usually private) constructor; a constructor
        /// that throws is tried again on the next read.
        /// </summary>
        public static T Instance => instance.Value;
    }
}
