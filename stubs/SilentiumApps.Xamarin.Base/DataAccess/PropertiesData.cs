// Stand-in for the maker's base library: named values kept across restarts, as JSON in the
// app's SQLite database.
using Newtonsoft.Json;
using SilentiumApps.Xamarin.Base.Base;
using SQLite;

namespace SilentiumApps.Xamarin.Base.DataAccess
{
    public class PropertiesData : BaseSingleton<PropertiesData>
    {
        private PropertiesData()
        { }

        private SQLiteConnection Connection => SQLiteHelper.Instance.Connection;

        /// <summary>
        /// The saved value, or defaultValue when none is saved. The flag tells a value kept with
        /// the session (true) from a setting (false); both are kept alike here.
        /// </summary>
        public T GetProperty<T>(string key, T defaultValue = default(T), bool sessionValue = true)
        {
            var item = Connection.Find<PropertyItem>(key);
            return item == null ? defaultValue : JsonConvert.DeserializeObject<T>(item.Value);
        }

        public void SaveProperty<T>(string key, T value, bool sessionValue = true)
        {
            Connection.InsertOrReplace(new PropertyItem { Key = key, Value = JsonConvert.SerializeObject(value) });
        }
    }

    public class PropertyItem
    {
        [PrimaryKey]
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
