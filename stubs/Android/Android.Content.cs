// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Util;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        GrantPrefixUriPermission = 0x80,
        NewTask = 0x10000000,
        ClearTop = 0x4000000,
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string packageName, string className)
        {
            PackageName = packageName;
            ClassName = className;
        }

        public string PackageName { get; }
        public string ClassName { get; }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public string Package { get; private set; }
        public ActivityFlags Flags { get; private set; }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            Type = null;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name)
        {
            return extras.TryGetValue(name, out object value) ? value as string : null;
        }

        public ComponentName ResolveActivity(Android.Content.PM.PackageManager pm)
        {
            IList<Android.Content.PM.ResolveInfo> found = pm.QueryIntentActivities(this, Android.Content.PM.PackageInfoFlags.MatchDefaultOnly);
            return found.Count == 0 ? null : new ComponentName(found[0].ActivityInfo.PackageName, found[0].ActivityInfo.Name);
        }
    }

    public abstract class Context : Java.Lang.Object
    {
        readonly Android.Content.PM.PackageManager packageManager = new Android.Content.PM.PackageManager();
        readonly Android.Content.Res.Resources resources = new Android.Content.Res.Resources();

        public virtual Android.Content.Res.Resources Resources => resources;

        public virtual string PackageName { get; set; } = "nornedex.android";

        public virtual Android.Content.PM.PackageManager PackageManager => packageManager;

        public virtual void StartActivity(Intent intent)
        {
        }

        public virtual void GrantUriPermission(string toPackage, Android.Net.Uri uri, ActivityFlags modeFlags)
        {
        }
    }

    public class ContextWrapper : Context
    {
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}

namespace Android.Content.Res
{
    public class AssetManager : Java.Lang.Object
    {
    }

    public class Configuration : Java.Lang.Object
    {
    }

    /// <summary>
    /// The device's display metrics, and the app's resource files: as the Android build packs them, each id is a
    /// constant of a generated Resource class (its nested Drawable, Layout, Id ... classes), and the file named
    /// after the constant is embedded as "Resources/type/name.ext" in the assembly that holds that class.
    /// </summary>
    public class Resources : Java.Lang.Object
    {
        /// <summary>The stand-in holds no string resources: every id is missing, as on Android.</summary>
        public virtual string GetString(int id)
        {
            throw new NotFoundException("String resource ID #0x" + id.ToString("x"));
        }

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        static IEnumerable<(Assembly assembly, string type, string name, int id)> Entries()
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic || !assembly.GetManifestResourceNames().Any(n => n.StartsWith("Resources/")))
                {
                    continue;
                }
                foreach (Type type in assembly.GetTypes().Where(t => t.Name == "Resource"))
                {
                    foreach (Type nested in type.GetNestedTypes())
                    {
                        foreach (FieldInfo field in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral && f.FieldType == typeof(int)))
                        {
                            yield return (assembly, nested.Name.ToLowerInvariant(), field.Name, (int)field.GetRawConstantValue());
                        }
                    }
                }
            }
        }

        /// <summary>The id of the named resource of a type ("id", "layout" ...), 0 when there is none.</summary>
        internal static int FindId(string type, string name)
        {
            return Entries().FirstOrDefault(e => e.type == type && e.name == name).id;
        }

        /// <summary>The file of a resource id, null when there is none.</summary>
        internal static Stream Open(int id)
        {
            foreach (var entry in Entries().Where(e => e.id == id))
            {
                string prefix = "Resources/" + entry.type + "/" + entry.name + ".";
                string file = entry.assembly.GetManifestResourceNames().FirstOrDefault(n => n.Replace('\\', '/').StartsWith(prefix));
                if (file != null)
                {
                    return entry.assembly.GetManifestResourceStream(file);
                }
            }
            return null;
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum PackageInfoFlags
    {
        Permissions = 0x1000,
        MatchDefaultOnly = 0x10000,
    }

    [Flags]
    public enum ConfigChanges
    {
        Locale = 0x4,
        KeyboardHidden = 0x20,
        Orientation = 0x80,
        ScreenLayout = 0x100,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Nosensor = 5,
    }

    public class PermissionInfo : Java.Lang.Object
    {
        public string Name { get; set; }
    }

    public class ActivityInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string Name { get; set; }
    }

    public class ResolveInfo : Java.Lang.Object
    {
        public ActivityInfo ActivityInfo { get; set; }
    }

    public interface IPackageDeleteObserver : Android.OS.IInterface
    {
    }

    public class PackageManager : Java.Lang.Object
    {
        /// <summary>The activities of other apps installed beside this one: none on the stand-in.</summary>
        public virtual IList<ResolveInfo> QueryIntentActivities(Android.Content.Intent intent, PackageInfoFlags flags)
        {
            return new List<ResolveInfo>();
        }

        /// <summary>The platform defines the "android.permission." permissions; the app defines none here.</summary>
        public virtual PermissionInfo GetPermissionInfo(string name, PackageInfoFlags flags)
        {
            if (name == null || !name.StartsWith("android.permission."))
            {
                throw new NameNotFoundException(name);
            }
            return new PermissionInfo { Name = name };
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }
}
