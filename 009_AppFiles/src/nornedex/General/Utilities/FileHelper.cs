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
