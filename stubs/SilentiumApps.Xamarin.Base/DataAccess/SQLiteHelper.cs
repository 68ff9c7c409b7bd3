// Stand-in for the maker's base library: the app's SQLite database (sqlite-net), in the app's
// data folder; a new version drops the cached tables and keeps the saved properties.
using System;
using System.IO;
using System.Linq;
using SilentiumApps.Xamarin.Base.Base;
using SQLite;

namespace SilentiumApps.Xamarin.Base.DataAccess
{
    public class SQLiteHelper : BaseSingleton<SQLiteHelper>
    {
        /// <summary>
        /// Where the database file lives; the app's local data folder unless the host names one.
        /// </summary>
        public static string Folder { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        private SQLiteHelper()
        { }

        private int openedVersion;

        public SQLiteConnection Connection { get; private set; }

        public void Init(string name, int version)
        {
            var path = Path.Combine(Folder, name);
            if (Connection != null && Connection.DatabasePath == path && openedVersion == version)
                return;
            openedVersion = version;

            Directory.CreateDirectory(Folder);
            Connection?.Close();
            Connection = new SQLiteConnection(path);
            Connection.CreateTable<PropertyItem>();

            var saved = Connection.ExecuteScalar<int>("PRAGMA user_version");
            if (saved != version)
            {
                var tables = Connection.QueryScalars<string>("SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%'");
                foreach (var table in tables.Where(t => t != nameof(PropertyItem)))
                    Connection.Execute($"DROP TABLE \"{table}\"");
                Connection.Execute($"PRAGMA user_version = {version}");
            }
        }
    }
}
