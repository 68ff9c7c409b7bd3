// Stand-in for the maker's base library: property store with change notice, and the indexer
// that XAML binds as {Binding [Name]} to run the [CommandViewModel] method of that name.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using SilentiumApps.Xamarin.Base.Attributes;
using Xamarin.Forms;

namespace SilentiumApps.Xamarin.Base.Base
{
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly Dictionary<string, ICommand> commands = new Dictionary<string, ICommand>();

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsLoading
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// The command that runs the method marked [CommandViewModel] with this name, passing the
        /// bound parameter; null when there is none.
        /// </summary>
        public ICommand this[string name]
        {
            get
            {
                if (!commands.TryGetValue(name, out var command))
                {
                    var method = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .FirstOrDefault(m => m.Name == name && m.GetCustomAttribute<CommandViewModelAttribute>() != null);
                    if (method != null)
                    {
                        var withParameter = method.GetParameters().Length == 1;
                        command = new Command(state => method.Invoke(this, withParameter ? new[] { state } : new object[0]));
                    }
                    commands[name] = command;
                }
                return command;
            }
        }

        protected T GetValue<T>([CallerMemberName] string name = null)
        {
            return values.TryGetValue(name, out var value) ? (T)value : default(T);
        }

        protected void SetValue<T>(T value, [CallerMemberName] string name = null)
        {
            values[name] = value;
            NotifyPropertyChanged(name);
        }

        protected void NotifyPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
