namespace App
{
    using System;
    using System.Collections.ObjectModel;
    using App.Files;
    using Storage;

    /// <summary>
    /// Files: photos and other files kept as blobs in the store, and the file entries of records.
    /// </summary>
    public partial class PageRepository : IDocumentStore, IDocumentCache
    {
        /// <summary>
        /// Stores the file as a blob under its Guid, below the record it belongs to; true when the
        /// store gave the new row an id.
        /// </summary>
        public bool SaveBlob(Guid fileGuid, string name, byte[] data, int type, string text, Guid parentGuid, bool isNew)
        {
            return database.InsertRecord(fileGuid, name, data, type, text, parentGuid, isNew, false, 0) > 0;
        }

        /// <summary>
        /// Stores a photo of the document as a new blob, with its position, the field it was
        /// taken for and the document's id. Compressed bytes first get back the EXIF tags the
        /// metadata read from the original photo, through a file of them in the store's folder.
        /// </summary>
        public bool SavePhoto(Guid documentGuid, string imageName, byte[] imageBytes, int imageIndex, string fieldName, int documentId, ExifWriter metadata)
        {
            if (metadata != null)
            {
                string path = System.IO.Path.Combine(storageFolder, imageName);
                nornedex.General.Utilities.FileHelper.WriteByteArrayToFile(path, imageBytes);
                metadata.CopyTo(path);
                imageBytes = nornedex.General.Utilities.FileHelper.ReadAllBytes(path);
                nornedex.General.Utilities.FileHelper.DeleteFile(path);
            }
            return database.InsertRecord(Guid.NewGuid(), imageName, imageBytes, imageIndex, fieldName, documentGuid, true, false, documentId) > 0;
        }

        /// <summary>
        /// Removes the file at the position among the record's files, with its copy on disk.
        /// </summary>
        public void RemoveFileAt(int recordId, int position)
        {
            Collection<FileEntry> files = database.GetChildEntries(recordId);
            if (position >= 0 && position < files.Count)
            {
                database.DeleteFile(storageFolder, files[position].Id);
            }
        }

        /// <summary>
        /// The files kept under the key for the record with the Guid.
        /// </summary>
        public Collection<FileEntry> GetFilesByKey(string key, Guid ownerGuid)
        {
            return database.MergeEntriesByName(key, GetIdByGuid(ownerGuid));
        }
    }
}
