// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
using System;
using System.Collections.Generic;

namespace Android.Util
{
    public static class Log
    {
        /// <summary>What the app has logged, in order, as "I/tag: message".</summary>
        public static readonly List<string> Lines = new List<string>();

        public static int Info(string tag, string msg) => Write("I", tag, msg);

        public static int Debug(string tag, string msg) => Write("D", tag, msg);

        internal static int Warn(string tag, string msg) => Write("W", tag, msg);

        public static int Error(string tag, string msg) => Write("E", tag, msg);

        public static int Error(string tag, Java.Lang.Throwable tr, string msg) => Write("E", tag, msg + "\n" + tr);

        static int Write(string level, string tag, string msg)
        {
            string line = level + "/" + tag + ": " + msg;
            lock (Lines)
            {
                Lines.Add(line);
            }
            return line.Length;
        }
    }

    public interface IAttributeSet : Android.Runtime.IJavaObject
    {
    }

    /// <summary>The display of the device the stand-in runs as; the fields can be set, as on Android.</summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density = 2f;
        public int WidthPixels = 720;
        public int HeightPixels = 1280;
        public float Xdpi = 320f;
        public float Ydpi = 320f;
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
    }

    public class TypedValue : Java.Lang.Object
    {
        /// <summary>A dimension in pixels: dips (and scaled points, the font scale being 1 here) are scaled by the display's density.</summary>
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            return unit == ComplexUnitType.Dip || unit == ComplexUnitType.Sp ? value * metrics.Density : value;
        }
    }
}
