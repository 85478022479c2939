using Xunit;

namespace Tests
{
    /// <summary>A fresh SQLite database from the schema, made once per test run.</summary>
    public class DatabaseFixture
    {
        public string Path { get; } = Stubs.SQLiteDatabase.CreateFromConfig();
    }

    /// <summary>The tests that share the database (run one after another).</summary>
    [CollectionDefinition(Name)]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
        public const string Name = "Database";
    }
}
