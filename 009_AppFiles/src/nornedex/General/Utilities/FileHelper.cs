using System;
using System.IO;

namespace nornedex.General.Utilities
{
    /// <summary>
    /// File helpers that the parts share.
    /// </summary>
    public class FileHelper
    {
        public static void DeleteFile(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Deletes a folder with all it holds, or a file.
        /// </summary>
        public static void DeleteObjectFromFileSystem(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
            else
            {
                DeleteFile(path);
            }
        }

        public static byte[] ReadAllBytes(string path)
        {
            return File.ReadAllBytes(path);
        }

        public static void EnsureDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }
    }
}
