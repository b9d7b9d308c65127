using System;
using System.Data;
using System.IO;
using Mono.Data.Sqlite;
using Storage;
using Xunit;

namespace Tests.Storage
{
    public class ValueConverterTests : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db");
        private readonly SqliteConnection connection;

        public ValueConverterTests()
        {
            connection = new SqliteConnection("Data Source=" + path);
            connection.Open();
            Run("CREATE TABLE t (n INTEGER, big BIGINT, g GUID, d DATETIME, f BOOLEAN, x TEXT, s TEXT)");
        }

        public void Dispose()
        {
            connection.Close();
            File.Delete(path);
        }

        private void Run(string sql)
        {
            using (var command = new SqliteCommand(sql, connection))
            {
                command.ExecuteNonQuery();
            }
        }

        private object[] ReadRow(string sql = "SELECT n, big, g, d, f, x, s FROM t")
        {
            using (var command = new SqliteCommand(sql, connection))
            using (var reader = command.ExecuteReader())
            {
                Assert.True(reader.Read());
                var values = new object[reader.FieldCount];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = reader[i];
                }
                return values;
            }
        }

        [Fact]
        public void TypedColumnsConvertToTheirValues()
        {
            var id = Guid.NewGuid();
            var when = new DateTime(2024, 3, 5, 10, 20, 30);
            using (var command = new SqliteCommand("INSERT INTO t VALUES (@n, @big, @g, @d, @f, @x, NULL)", connection))
            {
                command.Parameters.Add("@n", DbType.Int32, 4).Value = 42;
                command.Parameters.Add("@big", DbType.Int64, 8).Value = 5000000000L;
                command.Parameters.Add("@g", DbType.Guid).Value = id;
                command.Parameters.Add("@d", DbType.DateTime, 8).Value = when;
                command.Parameters.Add("@f", DbType.Boolean).Value = true;
                command.Parameters.Add("@x", DbType.String).Value = "<page no='4'/>";
                command.ExecuteNonQuery();
            }
            var row = ReadRow();

            Assert.Equal(42, SqliteStore.ToInt32(row[0]));
            Assert.Equal(5000000000L, SqliteStore.ToInt64(row[1]));
            Assert.Equal(id, SqliteStore.ToGuid(row[2]));
            Assert.Equal(when, SqliteStore.ToDateTime(row[3]));
            Assert.True(SqliteStore.ToBoolean(row[4]));
            Assert.Equal("4", SqliteStore.ToXmlDocument(row[5]).DocumentElement.GetAttribute("no"));
        }

        [Fact]
        public void TextValuesAreParsed()
        {
            var id = Guid.NewGuid();
            var row = ReadRow("SELECT '7', '123', '" + id + "', '2024-03-05 08:00', ''");

            Assert.Equal(7, SqliteStore.ToInt32(row[0]));
            Assert.Equal(123L, SqliteStore.ToInt64(row[1]));
            Assert.Equal(id, SqliteStore.ToGuid(row[2]));
            Assert.Equal(new DateTime(2024, 3, 5, 8, 0, 0), SqliteStore.ToDateTime(row[3]));
            Assert.Null(SqliteStore.ToXmlDocument(row[4]));
        }

        [Fact]
        public void NullAndUnreadableValuesGiveTheFallbacks()
        {
            Run("INSERT INTO t (x, s) VALUES ('<open>', 'abc')");
            var row = ReadRow();

            Assert.Equal(-1, SqliteStore.ToInt32(row[0]));
            Assert.Equal(Guid.Empty, SqliteStore.ToGuid(row[2]));
            Assert.Equal(DateTime.MinValue, SqliteStore.ToDateTime(row[3]));
            Assert.Null(SqliteStore.ToXmlDocument(row[1]));
            Assert.Null(SqliteStore.ToXmlDocument(row[5]));
            // Unreadable text: TryParse leaves 0 for an int but the long converter answers -1.
            Assert.Equal(0, SqliteStore.ToInt32(row[6]));
            Assert.Equal(-1L, SqliteStore.ToInt64(row[6]));
            Assert.Equal(Guid.Empty, SqliteStore.ToGuid(row[6]));
        }

        [Fact]
        public void LongBeyondIntRangeThrows()
        {
            Assert.Throws<OverflowException>(() => SqliteStore.ToInt32(5000000000L));
        }
    }
}
