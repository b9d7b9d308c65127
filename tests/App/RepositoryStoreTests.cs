using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.CompilerServices;
using Mono.Data.Sqlite;
using App;
using Storage;
using Xunit;

namespace Tests.App
{
    /// <summary>
    /// The repository over a real SQLite file. SqliteStore's constructor names its file through a
    /// hidden string, so the driver opens the connection itself and sets the store's schema up as
    /// the constructor does after opening; the tables of the database the app ships (named by the
    /// given SQL) are made with the columns that SQL reads.
    /// </summary>
    public class RepositoryStoreTests : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db");
        private readonly SqliteConnection connection;
        private readonly SqliteStore store;
        private readonly PageRepository repository;

        public RepositoryStoreTests()
        {
            connection = new SqliteConnection("Data Source=" + path);
            connection.Open();
            store = (SqliteStore)RuntimeHelpers.GetUninitializedObject(typeof(SqliteStore));
            typeof(SqliteStore).GetField("connection", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(store, connection);
            typeof(SqliteStore).GetMethod("SetUpSchema", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(store, null);
            repository = (PageRepository)RuntimeHelpers.GetUninitializedObject(typeof(PageRepository));
            typeof(PageRepository).GetField("database", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(repository, store);
        }

        public void Dispose()
        {
            connection.Close();
            SqliteConnection.ClearAllPools();
            File.Delete(path);
        }

        private void Run(string sql, params object[] values)
        {
            using (SqliteCommand command = new SqliteCommand(sql, connection))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }
                command.ExecuteNonQuery();
            }
        }

        [Fact]
        public void A_record_comes_back_with_the_values_its_XML_holds()
        {
            Guid key = Guid.NewGuid();
            Run("CREATE TABLE SharedFiles (id INTEGER, Width INTEGER, Height INTEGER, LostClips INTEGER, Colours DATETIME, Images TEXT, ClipHeight INTEGER, ClipAdjustment INTEGER)");
            Run("INSERT INTO SharedFiles VALUES (7, 3, 9, 1, '2024-03-05 10:20:00', @p0, 2, NULL)",
                "<r TemplateId='4' AuditId='12' StatusId='6' Code='A-1' PrimaryKey='" + key + "'/>");

            CacheItem record = repository.GetDocument(7);

            Assert.Equal(7, record.Index);
            Assert.Equal(new DateTime(2024, 3, 5, 10, 20, 0), record.Modified);
            Assert.Equal(2, record.Version);
            Assert.Equal(-1, record.Revision);
            Assert.Equal("r", record.Element.Name);
            Assert.Equal(4, record.TemplateId);
            Assert.Equal(12, record.AuditId);
            Assert.Equal(6, record.StatusId);
            Assert.Equal("A-1", record.Code);
            Assert.Equal(key, record.PrimaryKey);
            // A value the XML lacks reads as none: AuditWorkMultiplicityHandler takes -1 for no template.
            Assert.Equal(-1, record.AuditWorkListingId);
            Assert.Equal(Guid.Empty, record.SecondaryKey);
            Assert.Equal("", record.Description);
        }

        [Fact]
        public void A_set_alone_is_moved_under_its_new_parent()
        {
            Run("CREATE TABLE edtSet (SetID INTEGER, ParentSetID INTEGER)");
            Run("INSERT INTO edtSet VALUES (1, 0), (2, 0)");

            Assert.Equal(7, store.ResolveMapping(1, 7));
            using (SqliteCommand command = new SqliteCommand("SELECT ParentSetID FROM edtSet WHERE SetID = 2", connection))
            {
                Assert.Equal(0L, command.ExecuteScalar());
            }
        }

        [Fact]
        public void A_process_keeps_the_version_saved_last()
        {
            Run("CREATE TABLE viveprjvers (procid GUID, vertranid INT)");
            Guid process = Guid.NewGuid();

            store.SaveEntry(process, 1);
            store.SaveEntry(process, 2);

            Assert.Equal(2, store.GetValue(process));
        }

        [Fact]
        public void The_replacement_paths_are_those_with_replacements_on()
        {
            Run("CREATE TABLE Compilations (compilation_id INTEGER, path TEXT, FtpSource INTEGER, enable_replacements INTEGER)");
            Run("INSERT INTO Compilations VALUES (5, 'a', 1, 1), (5, 'b', 0, 0), (6, 'c', 0, 1)");

            using (SqliteCommand command = store.BuildFilteredCommand(-8, true, false))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                Assert.True(reader.Read());
                Assert.Equal("a", reader.GetString(0));
                Assert.True(reader.Read());
                Assert.Equal("c", reader.GetString(0));
                Assert.False(reader.Read());
            }
        }

        private long Count(string sql)
        {
            using (SqliteCommand command = new SqliteCommand(sql, connection))
            {
                return (long)command.ExecuteScalar();
            }
        }

        [Fact]
        public void A_control_with_a_text_id_is_assigned_and_renamed_once()
        {
            Run("CREATE TABLE TABLES_ASSIGNMENTS (CONTROL_ID TEXT, ID INTEGER)");

            Assert.Equal(-1, repository.CountByName("ctl-7"));
            repository.RenamePage("ctl-7", 3);
            repository.RenamePage("ctl-7", 4);

            Assert.Equal(1, Count("SELECT COUNT(*) FROM TABLES_ASSIGNMENTS"));
            Assert.Equal(4, Count("SELECT ID FROM TABLES_ASSIGNMENTS WHERE CONTROL_ID = 'ctl-7'"));
        }

        [Fact]
        public void A_dataset_link_and_a_parent_link_are_each_stored_once()
        {
            Run("CREATE TABLE pgd_creating_dataset_reference (guid GUID, creating_dataset_guid GUID, linked_part_guid GUID, documented_dataset_guid GUID, documented_part_guid GUID)");
            Guid dataset = Guid.NewGuid(), part = Guid.NewGuid();
            MethodInfo linkCachedPage = typeof(PageRepository).GetMethod("LinkCachedPage", BindingFlags.NonPublic | BindingFlags.Instance);
            MethodInfo linkParent = typeof(PageRepository).GetMethod("LinkParent", BindingFlags.NonPublic | BindingFlags.Instance);

            linkCachedPage.Invoke(repository, new object[] { dataset, part });
            linkCachedPage.Invoke(repository, new object[] { dataset, part });
            linkParent.Invoke(repository, new object[] { dataset, part });
            linkParent.Invoke(repository, new object[] { dataset, part });

            Assert.Equal(1, Count("SELECT COUNT(*) FROM pgd_creating_dataset_reference WHERE linked_part_guid IS NOT NULL"));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM pgd_creating_dataset_reference WHERE documented_part_guid IS NOT NULL"));
            using (SqliteCommand command = new SqliteCommand("SELECT creating_dataset_guid, linked_part_guid, documented_part_guid FROM pgd_creating_dataset_reference", connection))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                Assert.True(reader.Read());
                Assert.Equal((dataset, part), (reader.GetGuid(0), reader.GetGuid(1)));
                Assert.True(reader.Read());
                Assert.Equal((dataset, part), (reader.GetGuid(0), reader.GetGuid(2)));
            }
        }

        [Fact]
        public void A_composite_template_record_is_stored_once_for_its_template()
        {
            Run("CREATE TABLE pgd_composite_document_template (key_value INTEGER PRIMARY KEY, schema_id INTEGER, guid GUID, creator_guid TEXT, creation_unixtimestamp INTEGER, schema_guid TEXT)");
            typeof(SqliteStore).GetField("insertValues", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(store, new System.Collections.Hashtable());
            MethodInfo saveFileRecord = typeof(PageRepository).GetMethod("SaveFileRecord", BindingFlags.NonPublic | BindingFlags.Instance);

            saveFileRecord.Invoke(repository, new object[] { 9, "user-1", "schema-1" });
            saveFileRecord.Invoke(repository, new object[] { 9, "user-1", "schema-1" });

            Assert.Equal(1, Count("SELECT COUNT(*) FROM pgd_composite_document_template WHERE schema_id = 9 AND creator_guid = 'user-1' AND schema_guid = 'schema-1'"));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM pgd_composite_document_template"));
        }

        [Fact]
        public void A_stored_file_comes_back_unpacked_and_a_missing_one_as_none()
        {
            byte[] image = { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 };
            MemoryStream packed = new MemoryStream();
            using (GZipStream gzip = new GZipStream(packed, CompressionMode.Compress))
            {
                gzip.Write(image, 0, image.Length);
            }
            Run("CREATE TABLE pgd_template_part_binary_attribute_value (guid, extension TEXT, data BLOB)");
            Run("INSERT INTO pgd_template_part_binary_attribute_value VALUES (42, 'png', @p0)", packed.ToArray());
            MethodInfo readFileBytes = typeof(PageRepository).GetMethod("ReadFileBytes", BindingFlags.NonPublic | BindingFlags.Instance);

            Assert.Equal(image, (byte[])readFileBytes.Invoke(repository, new object[] { 42L }));
            Assert.Null(readFileBytes.Invoke(repository, new object[] { 43L }));
        }
    }
}
