// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
using System.IO;

namespace Java.IO
{
    /// <summary>A path on this machine's file system.</summary>
    public class File : Java.Lang.Object
    {
        readonly string path;

        public File(string path)
        {
            this.path = path;
        }

        public File(string parent, string child)
        {
            path = System.IO.Path.Combine(parent, child);
        }

        public File(File parent, string child) : this(parent.Path, child)
        {
        }

        public string AbsolutePath => System.IO.Path.GetFullPath(path);
        public string Path => path;

        public bool Exists() => System.IO.File.Exists(path) || Directory.Exists(path);

        /// <summary>Makes the folder and its missing parents; false when it was there already or cannot be made.</summary>
        public bool Mkdirs()
        {
            if (Exists())
            {
                return false;
            }
            try
            {
                Directory.CreateDirectory(path);
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>A new empty file in the folder, named prefix, a random part and suffix (".tmp" for null).</summary>
        public static File CreateTempFile(string prefix, string suffix, File directory)
        {
            if (prefix.Length < 3)
            {
                throw new System.ArgumentException("Prefix string too short");
            }
            Directory.CreateDirectory(directory.Path);
            string name = System.IO.Path.Combine(directory.Path, prefix + System.Guid.NewGuid().ToString("N") + (suffix ?? ".tmp"));
            System.IO.File.Create(name).Dispose();
            return new File(name);
        }
    }

    /// <summary>An open file.</summary>
    public sealed class FileDescriptor : Java.Lang.Object
    {
        internal FileDescriptor(string path)
        {
            Path = path;
        }

        internal string Path { get; }
    }

    public class IOException : System.Exception
    {
        public IOException(string message, System.Exception inner) : base(message, inner)
        {
        }
    }

    public class FileInputStream : Java.Lang.Object
    {
        readonly Stream stream;

        public FileInputStream(FileDescriptor fd)
        {
            stream = Open(() => System.IO.File.OpenRead(fd.Path));
        }

        internal static Stream Open(System.Func<Stream> open)
        {
            try
            {
                return open();
            }
            catch (System.Exception e) when (e is System.IO.IOException || e is System.UnauthorizedAccessException)
            {
                throw new IOException(e.Message, e);
            }
        }

        /// <summary>The count of bytes read into b, -1 at the end.</summary>
        public int Read(byte[] b)
        {
            int read = stream.Read(b, 0, b.Length);
            return read == 0 && b.Length > 0 ? -1 : read;
        }

        public void Close() => stream.Dispose();
    }

    public class FileOutputStream : Java.Lang.Object
    {
        readonly Stream stream;

        public FileOutputStream(string name)
        {
            stream = FileInputStream.Open(() => System.IO.File.Create(name));
        }

        public FileOutputStream(File file) : this(file.Path)
        {
        }

        public void Write(byte[] b) => stream.Write(b, 0, b.Length);

        public void Write(byte[] b, int off, int len) => stream.Write(b, off, len);

        public void Close() => stream.Dispose();
    }
}
