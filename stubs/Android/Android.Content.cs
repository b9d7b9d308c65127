// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.OS;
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
            ClassName = className;
        }

        internal ComponentName(string packageName, Type type) : this(packageName, type.FullName)
        {
            Type = type;
        }

        public string ClassName { get; }

        /// <summary>The class in this process, when the component is one of the app's own.</summary>
        internal Type Type { get; }
    }

    [Flags]
    public enum Bind
    {
        AutoCreate = 1,
    }

    public interface IServiceConnection : Android.Runtime.IJavaObject
    {
        void OnServiceConnected(ComponentName name, IBinder service);
        void OnServiceDisconnected(ComponentName name);
    }

    public class ClipboardManager : Java.Lang.Object
    {
        public ClipData PrimaryClip { get; set; }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        readonly Bundle extras = new Bundle();
        readonly List<string> categories = new List<string>();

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

        /// <summary>An explicit intent for the activity or service class.</summary>
        public Intent(Context packageContext, Type type)
        {
            Component = new ComponentName(packageContext.PackageName, type);
        }

        public Intent(Context packageContext, Java.Lang.Class cls) : this(packageContext, cls.Type)
        {
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public string Package { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public ComponentName Component { get; set; }
        public ClipData ClipData { get; set; }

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

        public Intent AddCategory(string category)
        {
            categories.Add(category);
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

        /// <summary>As on Android, setting the type clears the data.</summary>
        public Intent SetType(string type)
        {
            Type = type;
            Data = null;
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
            extras.Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, bool value)
        {
            extras.Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, Android.OS.IParcelable value)
        {
            extras.Put(name, value);
            return this;
        }

        public Intent PutExtras(Bundle bundle)
        {
            extras.PutAll(bundle);
            return this;
        }

        public Intent PutParcelableArrayListExtra(string name, IList<Android.OS.IParcelable> value)
        {
            extras.Put(name, value);
            return this;
        }

        public string GetStringExtra(string name) => extras.GetString(name);

        public ComponentName ResolveActivity(Android.Content.PM.PackageManager pm)
        {
            IList<Android.Content.PM.ResolveInfo> found = pm.QueryIntentActivities(this, Android.Content.PM.PackageInfoFlags.MatchDefaultOnly);
            return found.Count == 0 ? null : new ComponentName(found[0].ActivityInfo.PackageName, found[0].ActivityInfo.Name);
        }
    }

    /// <summary>Several items (here: content URIs) handed over together, e.g. the pictures picked in a gallery.</summary>
    public class ClipData : Java.Lang.Object
    {
        public class Item : Java.Lang.Object
        {
            readonly string text;

            internal Item(string text)
            {
                this.text = text;
            }

            public Android.Net.Uri Uri { get; }
        }

        readonly List<Item> items = new List<Item>();

        readonly string label;

        ClipData(string label)
        {
            this.label = label;
        }

        public int ItemCount => items.Count;

        public Item GetItemAt(int index) => items[index];

        public static ClipData NewPlainText(string label, string text)
        {
            ClipData clip = new ClipData(label);
            clip.items.Add(new Item(text));
            return clip;
        }
    }

    public enum DialogButtonType
    {
        Positive = -1,
        Neutral = -3,
    }

    public abstract class Context : Java.Lang.Object
    {
        public const string ClipboardService = "clipboard";
        public const string InputMethodService = "input_method";
        public const string LocationService = "location";

        readonly Android.Content.PM.PackageManager packageManager;
        readonly Android.Content.Res.Resources resources = new Android.Content.Res.Resources();
        readonly ContentResolver contentResolver = new ContentResolver();
        readonly Dictionary<string, Java.Lang.Object> systemServices = new Dictionary<string, Java.Lang.Object>();

        protected Context()
        {
            packageManager = new Android.Content.PM.PackageManager(this);
        }

        public virtual Android.Content.Res.Resources Resources => resources;

        public virtual string PackageName => Android.Content.PM.PackageManager.AppPackageName;

        public virtual Android.Content.PM.PackageManager PackageManager => packageManager;

        public virtual ContentResolver ContentResolver => contentResolver;

        public Android.Content.Res.AssetManager Assets { get; } = new Android.Content.Res.AssetManager();

        public virtual Context ApplicationContext => this;

        /// <summary>The app's own folder of that type on the external storage.</summary>
        public Java.IO.File GetExternalFilesDir(string type)
        {
            Java.IO.File dir = new Java.IO.File(new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory, "Android/data/" + PackageName + "/files"), type ?? "");
            dir.Mkdirs();
            return dir;
        }

        public virtual void StartActivity(Intent intent)
        {
        }

        // The app's services that run, one per class in the process, as on Android.
        static readonly Dictionary<Type, Android.App.Service> services = new Dictionary<Type, Android.App.Service>();
        static int startId;

        static Android.App.Service RunningService(Intent intent)
        {
            Type type = intent.Component?.Type;
            if (type == null)
            {
                return null;
            }
            lock (services)
            {
                if (!services.TryGetValue(type, out Android.App.Service service))
                {
                    service = (Android.App.Service)Activator.CreateInstance(type);
                    service.OnCreate();
                    services[type] = service;
                }
                return service;
            }
        }

        /// <summary>Creates the app's service the intent names, when it does not run yet, and hands it the intent; null for another app's.</summary>
        public virtual ComponentName StartService(Intent intent)
        {
            Android.App.Service service = RunningService(intent);
            if (service == null)
            {
                return null;
            }
            service.OnStartCommand(intent, 0, System.Threading.Interlocked.Increment(ref startId));
            return intent.Component;
        }

        /// <summary>
        /// As Android does, binds on the UI thread, after the work queued there: creates the app's service the intent
        /// names when needed, then connects, handing the connection the binder of the service's first OnBind; false for
        /// another app's.
        /// </summary>
        public virtual bool BindService(Intent service, IServiceConnection conn, Bind flags)
        {
            if (service.Component?.Type == null)
            {
                return false;
            }
            Android.App.ActivityHost.Post(() =>
            {
                Android.App.Service running = RunningService(service);
                running.binder ??= running.OnBind(service);
                conn.OnServiceConnected(service.Component, running.binder);
            });
            return true;
        }

        /// <summary>The system's service of that name, one per context; null for a name the device has not.</summary>
        public virtual Java.Lang.Object GetSystemService(string name)
        {
            lock (systemServices)
            {
                if (!systemServices.TryGetValue(name, out Java.Lang.Object service))
                {
                    service = name switch
                    {
                        ClipboardService => new ClipboardManager(),
                        InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
                        LocationService => new Android.Locations.LocationManager(),
                        "notification" => new Android.App.NotificationManager(),
                        _ => null,
                    };
                    systemServices[name] = service;
                }
                return service;
            }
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

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    /// <summary>Column values for a content provider's row.</summary>
    public sealed class ContentValues : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void Put(string key, string value) => values[key] = value;
    }

    /// <summary>
    /// Reaches the content providers: the stand-in device has none, so queries and inserts find nothing (null, as on
    /// Android for an unknown provider); file: URIs open the file itself.
    /// </summary>
    public class ContentResolver : Java.Lang.Object
    {
        static string FilePath(Android.Net.Uri uri)
        {
            if (uri == null || uri.Scheme != "file")
            {
                throw new FileNotFoundException("No content provider: " + uri);
            }
            return uri.Path;
        }

        public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) => null;

        public Android.Net.Uri Insert(Android.Net.Uri url, ContentValues values) => null;

        public Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(FilePath(uri));

        public Stream OpenOutputStream(Android.Net.Uri uri) => File.Create(FilePath(uri));

        public Android.OS.ParcelFileDescriptor OpenFileDescriptor(Android.Net.Uri uri, string mode)
        {
            return new Android.OS.ParcelFileDescriptor(new Java.IO.FileDescriptor(FilePath(uri)));
        }
    }
}

namespace Android.Content.Res
{
    /// <summary>The app's assets: as the Android build packs them, files embedded as "Assets/name" in the app's assemblies.</summary>
    public class AssetManager : Java.Lang.Object
    {
        const string Prefix = "Assets/";

        static IEnumerable<(Assembly assembly, string resource, string name)> Files()
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
            {
                foreach (string resource in assembly.GetManifestResourceNames())
                {
                    string name = resource.Replace('\\', '/');
                    if (name.StartsWith(Prefix))
                    {
                        yield return (assembly, resource, name.Substring(Prefix.Length));
                    }
                }
            }
        }

        /// <summary>The names in the asset folder ("" for the top).</summary>
        public string[] List(string path)
        {
            string folder = string.IsNullOrEmpty(path) ? "" : path.TrimEnd('/') + "/";
            return Files().Where(f => f.name.StartsWith(folder)).Select(f => f.name.Substring(folder.Length).Split('/')[0]).Distinct().ToArray();
        }

        public Stream Open(string fileName)
        {
            var file = Files().FirstOrDefault(f => f.name == fileName);
            if (file.assembly == null)
            {
                throw new FileNotFoundException(fileName);
            }
            return file.assembly.GetManifestResourceStream(file.resource);
        }
    }

    public class Configuration : Java.Lang.Object
    {
        public Java.Util.Locale Locale { get; set; }
    }

    /// <summary>
    /// The device's display metrics, and the app's resource files: as the Android build packs them, each id is a
    /// constant of a generated Resource class (its nested Drawable, Layout, Id ... classes), and the file named
    /// after the constant is embedded as "Resources/type/name.ext" in the assembly that holds that class.
    /// </summary>
    public class Resources : Java.Lang.Object
    {
        /// <summary>The text of a string resource; an id with none throws, as on Android.</summary>
        public virtual string GetString(int id)
        {
            return Value("string", id) ?? throw new NotFoundException("String resource ID #0x" + id.ToString("x"));
        }

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        public Configuration Configuration { get; private set; } = new Configuration();

        public void UpdateConfiguration(Configuration config, DisplayMetrics metrics) => Configuration = config;

        /// <summary>The value of a colour resource; an id with none throws, as on Android.</summary>
        public virtual Android.Graphics.Color GetColor(int id)
        {
            return Android.Graphics.Color.ParseColor(Value("color", id) ?? throw new NotFoundException("Color resource ID #0x" + id.ToString("x")));
        }

        /// <summary>The image of a drawable resource; an id with no file throws, as on Android.</summary>
        public virtual Android.Graphics.Drawables.Drawable GetDrawable(int id)
        {
            Android.Graphics.Bitmap bitmap = Android.Graphics.BitmapFactory.DecodeResource(this, id);
            if (bitmap == null)
            {
                throw new NotFoundException("Drawable resource ID #0x" + id.ToString("x"));
            }
            return new Android.Graphics.Drawables.BitmapDrawable(this, bitmap);
        }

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
                            yield return (assembly, nested.Name == "Animation" ? "anim" : nested.Name.ToLowerInvariant(), field.Name, (int)field.GetRawConstantValue());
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

        /// <summary>
        /// The text of a value resource (a string, a colour): its element in the values files embedded with a
        /// Resource class that holds the id, null when there is none.
        /// </summary>
        static string Value(string type, int id)
        {
            foreach (var entry in Entries().Where(e => e.id == id && e.type == type))
            {
                foreach (string file in entry.assembly.GetManifestResourceNames().Where(n => n.Replace('\\', '/').StartsWith("Resources/values/")))
                {
                    System.Xml.XmlDocument values = new System.Xml.XmlDocument();
                    using (Stream stream = entry.assembly.GetManifestResourceStream(file))
                    {
                        values.Load(stream);
                    }
                    if (values.DocumentElement.SelectSingleNode(type + "[@name='" + entry.name + "']") is System.Xml.XmlElement element)
                    {
                        // As aapt reads it, a text in double quotes keeps its spaces and loses the quotes.
                        string text = element.InnerText;
                        return text.Length > 1 && text.StartsWith("\"") && text.EndsWith("\"") ? text.Substring(1, text.Length - 2) : text;
                    }
                }
            }
            return null;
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
        ScreenSize = 0x400,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Nosensor = 5,
    }

    public enum Permission
    {
        Granted = 0,
        Denied = -1,
    }

    public class PermissionInfo : Java.Lang.Object
    {
    }

    public class ActivityInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string Name { get; set; }
    }

    /// <summary>An installed package's version.</summary>
    public class PackageInfo : Java.Lang.Object
    {
        public int VersionCode { get; set; }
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
        const string AndroidNamespace = "http://schemas.android.com/apk/res/android";

        // The app's manifest, which its package holds at the root: here beside the app, where the app's build copies it.
        static readonly Lazy<System.Xml.XmlElement> manifest = new Lazy<System.Xml.XmlElement>(() =>
        {
            System.Xml.XmlDocument document = new System.Xml.XmlDocument();
            document.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));
            return document.DocumentElement;
        });

        internal static string AppPackageName => manifest.Value.GetAttribute("package");

        /// <summary>Whether the app's manifest asks for the permission: the stand-in device grants those, and denies the rest.</summary>
        internal static bool Grants(string permission)
        {
            return manifest.Value.SelectNodes("uses-permission").Cast<System.Xml.XmlElement>().Any(e => e.GetAttribute("name", AndroidNamespace) == permission);
        }

        readonly Android.Content.Context owner;

        internal PackageManager(Android.Content.Context owner)
        {
            this.owner = owner;
        }

        /// <summary>The activities of other apps installed beside this one: none on the stand-in.</summary>
        public virtual IList<ResolveInfo> QueryIntentActivities(Android.Content.Intent intent, PackageInfoFlags flags)
        {
            return new List<ResolveInfo>();
        }

        /// <summary>Only the app itself is installed on the stand-in device, at its manifest's version.</summary>
        public virtual PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != owner.PackageName)
            {
                throw new NameNotFoundException(packageName);
            }
            return new PackageInfo { VersionCode = int.Parse(manifest.Value.GetAttribute("versionCode", AndroidNamespace)) };
        }

        /// <summary>The intent that launches another app: none is installed beside this one, so null, as on Android.</summary>
        public virtual Android.Content.Intent GetLaunchIntentForPackage(string packageName) => null;

        /// <summary>The platform defines the "android.permission." permissions; the app defines none here.</summary>
        public virtual PermissionInfo GetPermissionInfo(string name, PackageInfoFlags flags)
        {
            if (name == null || !name.StartsWith("android.permission."))
            {
                throw new NameNotFoundException(name);
            }
            return new PermissionInfo();
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }
}
