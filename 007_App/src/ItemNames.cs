using System;

namespace App
{
    /// <summary>
    /// The folders that picked and captured files are received into: a new folder under the
    /// app's data folder on each call, so every editor keeps its own files.
    /// </summary>
    public static class ItemNames
    {
        public static string GetReceivingFolder()
        {
            return System.IO.Path.Combine(nornedex.General.Forms.ConfiguredApplication.Instance.DataDirectory, Guid.NewGuid().ToString("N"));
        }
    }
}
