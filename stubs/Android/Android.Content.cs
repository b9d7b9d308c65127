// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
using System;
using System.Collections.Generic;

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
}

namespace Android.Content.Res
{
    public class AssetManager : Java.Lang.Object
    {
    }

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
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum PackageInfoFlags
    {
        MatchDefaultOnly = 0x10000,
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
    }
}
