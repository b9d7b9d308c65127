using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Android.App;

namespace Start
{
    /// <summary>
    /// What Android does when the app is started: it finds the launcher activity in the app's manifest (action MAIN,
    /// category LAUNCHER), creates it through the Android stand-in's host and runs the UI thread until the app has
    /// nothing more to do. Then it prints what the app showed: toasts, log lines, the activities it started and the
    /// results handed back.
    /// </summary>
    class Program
    {
        static void Main()
        {
            XmlDocument manifest = new XmlDocument();
            manifest.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));
            XmlNamespaceManager ns = new XmlNamespaceManager(manifest.NameTable);
            ns.AddNamespace("android", "http://schemas.android.com/apk/res/android");
            string launcher = manifest.SelectSingleNode("//activity[intent-filter/category/@android:name='android.intent.category.LAUNCHER']/@android:name", ns).Value;
            // As Xamarin names them in the manifest, the class's namespace is in lower case.
            Type type = Assembly.Load("nornedexAndroid").GetTypes().Single(t => string.Equals(t.FullName, launcher, StringComparison.OrdinalIgnoreCase));

            Console.WriteLine("Launching " + launcher);
            ActivityHost host = new ActivityHost();
            host.Launch(type);
            host.Loop();

            Print("Toasts", Android.Widget.Toast.Shown);
            Print("Log", Android.Util.Log.Lines);
            Print("Activities started", host.Started);
        }

        static void Print(string title, System.Collections.Generic.List<string> lines)
        {
            Console.WriteLine(title + ":");
            foreach (string line in lines.DefaultIfEmpty("(none)"))
            {
                Console.WriteLine("  " + line);
            }
        }
    }
}
