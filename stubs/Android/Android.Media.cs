// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
using System.Collections.Generic;

namespace Android.Media
{
    /// <summary>
    /// The EXIF tags of a JPEG file. The stand-in reads no tags from the file and writes none back: it holds the
    /// tags set on it, so a tag that was not set has no value and an int tag gives its default.
    /// </summary>
    public class ExifInterface : Java.Lang.Object
    {
        public const int OrientationNormal = 1;
        public const int OrientationFlipHorizontal = 2;
        public const int OrientationRotate180 = 3;
        public const int OrientationFlipVertical = 4;
        public const int OrientationTranspose = 5;
        public const int OrientationRotate90 = 6;
        public const int OrientationTransverse = 7;
        public const int OrientationRotate270 = 8;

        readonly Dictionary<string, string> attributes = new Dictionary<string, string>();

        public ExifInterface(string filename)
        {
            if (filename == null)
            {
                throw new System.ArgumentException("filename cannot be null");
            }
            fileName = filename;
        }

        readonly string fileName;

        public string GetAttribute(string tag) => attributes.TryGetValue(tag, out string value) ? value : null;

        public int GetAttributeInt(string tag, int defaultValue) => int.TryParse(GetAttribute(tag), out int value) ? value : defaultValue;

        public void SetAttribute(string tag, string value) => attributes[tag] = value;

        public void SaveAttributes()
        {
        }
    }
}
