/*
 * Defines a callback that receives a SQLite data reader and returns a bool.
 */
namespace Storage
{
    using Mono.Data.Sqlite;

    public delegate bool ComboChangeHandler(SqliteDataReader reader);
}
