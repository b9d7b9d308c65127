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

        public static void WriteAllText(string path, string text)
        {
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// Writes the bytes to the file, replacing it, and creates its folder when it is missing.
        /// </summary>
        public static void WriteByteArrayToFile(string path, byte[] data)
        {
            EnsureDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
        }

        public static void CopyToFile(Stream source, string path)
        {
            using (FileStream target = File.Create(path))
            {
                source.CopyTo(target);
            }
        }
    }
}
