// Stand-in for the maker's base library: marks a view model method that XAML runs by name.
using System;

namespace SilentiumApps.Xamarin.Base.Attributes
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandViewModelAttribute : Attribute
    {
    }
}
