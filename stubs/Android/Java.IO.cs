// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        readonly string path;

        public File(string path)
        {
            this.path = path;
        }

        public string AbsolutePath => System.IO.Path.GetFullPath(path);
        public string Path => path;

        public override string ToString() => path;
    }
}
