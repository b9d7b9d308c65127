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
}
