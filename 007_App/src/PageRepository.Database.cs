namespace App
{
    using Storage;

    /// <summary>
    /// The repository's handle on the app's SQLite database (004's SqliteStore), opened when the
    /// repository is made.
    /// </summary>
    public partial class PageRepository : IDocumentStore, IDocumentCache
    {
        private SqliteStore database;

        /// <summary>
        /// The folder the store's files are kept in, and the key the stored files are packed with.
        /// </summary>
        private string storageFolder;
        private string cryptoKey;

        /// <summary>
        /// Opens the database file named databaseName. The images folder holds the cached files the
        /// store deletes with their rows.
        /// </summary>
        public PageRepository(string databaseName, string password, string dataFolder, string storageFolder, string imagesFolder)
        {
            database = new SqliteStore(databaseName, null, password, dataFolder, imagesFolder);
            this.storageFolder = storageFolder;
        }

        public SqliteStore ConfigStore
        {
            get
            {
                return database;
            }
        }
    }
}
