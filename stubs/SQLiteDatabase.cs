// Stand-in for SQL Server's database creation: makes an SQLite database file from the library's schema script.
using System;
using System.Configuration;
using System.Data.SQLite;
using System.IO;

namespace Stubs
{
    /// <summary>Creates SQLite database files from Schema.sql (copied next to the program).</summary>
    public static class SQLiteDatabase
    {
        /// <summary>Creates a fresh database file at <paramref name="path"/>, replacing an existing one.</summary>
        public static void Create(string path)
        {
            var script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema.sql"));
            if (File.Exists(path)) File.Delete(path);
            SQLiteConnection.CreateFile(path);
            using (var connection = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = path }.ConnectionString))
            using (var command = new SQLiteCommand(script, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        /// <summary>Creates the database that the named connection string of the config points to; returns its path.</summary>
        public static string CreateFromConfig(string connectionName = "GTNExpertContext")
        {
            var source = new SQLiteConnectionStringBuilder(ConfigurationManager.ConnectionStrings[connectionName].ConnectionString).DataSource;
            var directory = AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? AppDomain.CurrentDomain.BaseDirectory;
            var path = Path.GetFullPath(source.Replace("|DataDirectory|", directory + Path.DirectorySeparatorChar));
            Create(path);
            return path;
        }
    }
}
