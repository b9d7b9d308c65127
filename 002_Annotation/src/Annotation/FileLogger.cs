/*
 * Appends single lines of text to log files in a folder under the user's Documents directory, with
 * three public entry points that differ in file name and line prefix. Each entry point builds a
 * file name, sometimes with a date string inserted by AppendTimestampToName, and passes it with
 * the text to LogAlert. LogAlert resolves the folder through GetLogDirectory, which lowercases the
 * whole path and creates the folder if it is absent, then opens the file for appending. Any
 * exception while logging is swallowed, so callers never see write failures.
 */
using System;
using System.IO;

namespace Annotation
{
    public class FileLogger
    {
        public FileLogger()
        {
        }

        /// <summary>
        /// The file name gets a date string, and the message is written unchanged.
        /// </summary>
        public static void LogMessage(string s)
        {
            LogAlert(AppendTimestampToName(Strings.Get(1)), s);
        }

        /// <summary>
        /// Writes to a fixed file name, prefixing the text with the current time in the default
        /// format.
        /// </summary>
        public static void LogWithTimestamp(string s)
        {
            LogAlert(Strings.Get(20), DateTime.Now.ToString() + Strings.Get(39) + s);
        }

        /// <summary>
        /// Uses both a dated file name and a line prefix formatted by a pattern from Strings.
        /// </summary>
        public static void LogTimestampedEntry(string s)
        {
            string file = AppendTimestampToName(Strings.Get(20));
            DateTime dt = DateTime.Now;
            LogAlert(file, dt.ToString(Strings.Get(44)) + Strings.Get(39) + s);
        }

        public static String AppendTimestampToName(String logFile)
        {
            String strFileDate = Strings.Get(67);

            DateTime dt = DateTime.Now;
            String strDate;
            // The inserted text is a fixed prefix from Strings followed by the current time,
            // formatted with a pattern from Strings.
            strDate = strFileDate + dt.ToString(Strings.Get(70));

            return InsertBeforeExtension(logFile, strDate);
        }

        public static String InsertBeforeExtension(String logFile, String datetime)
        {
            // insert dateTime ahead of extension
            int lastIndex = logFile.LastIndexOf(Strings.Get(87));
            // LastIndexOf returns -1 when the separator is absent, so the date text then goes at
            // the end of the name instead.
            if (lastIndex != -1)
            {
                return logFile.Insert(lastIndex, datetime);
            }
            else
            {
                return logFile += datetime;
            }
        }

        public static String GetLogDirectory()
        {
            return GetLogDirectory(true);
        }

        public static String GetLogDirectory(bool EXTERNAL_STORAGE)
        {
            return GetLogDirectory(EXTERNAL_STORAGE, Strings.Get(90));
        }

        private static void LogAlert(String file, String s)
        {
            try
            {
                // File.AppendText creates the file if it is missing, and the writer is closed
                // after one line, so the file is not held open between calls.
                StreamWriter writer = File.AppendText(FileLogger.GetLogDirectory(true) + Path.DirectorySeparatorChar + file);
                try
                {
                    writer.WriteLine(s);
                    writer.Close();
                }
                finally
                {
                    // Dispose after Close does no harm, and it also releases the writer when
                    // WriteLine throws.
                    if (writer != null)
                        ((IDisposable)writer).Dispose();
                }
            }
            catch (Exception)
            {
            }
        }

        private static String GetLogDirectory(bool EXTERNAL_STORAGE, String LOG_DIRECTORY)
        {
            // create path to log directory
            // use LOG_DIRECTORY to identify log folder in mydocuments
            String outpath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + Path.DirectorySeparatorChar + LOG_DIRECTORY;
            // force lower case folders .....
            outpath = outpath.ToLower();
            EnsureDirectoryExists(outpath);

            return outpath;
        }

        public static void EnsureDirectoryExists(String outpath)
        {
            if (!Directory.Exists(outpath))
            {
                Directory.CreateDirectory(outpath);
            }
        }

        public static void EnsureParentDirectory(String outpath)
        {
            // Creates the folder that would contain the given file path, rather than the path
            // itself.
            EnsureDirectoryExists(Path.GetDirectoryName(outpath));
        }
    }
}
