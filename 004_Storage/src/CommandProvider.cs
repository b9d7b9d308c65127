/*
 * Defines a parameterless callback that produces a SQLite command; CommandFactory has the same
 * signature, but the two delegate types cannot be assigned to each other directly.
 */
namespace Storage
{
    using Mono.Data.Sqlite;

    public delegate SqliteCommand CommandProvider();
}
