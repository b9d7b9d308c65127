/*
 * Defines a parameterless callback that produces a SQLite command.
 */
namespace Storage
{
    using Mono.Data.Sqlite;

    public delegate SqliteCommand CommandFactory();
}
