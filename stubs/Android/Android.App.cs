// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
        }

        public string[] Categories { get; set; }
        public string DataMimeType { get; set; }
        public int Priority { get; set; }
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1,
    }

    /// <summary>
    /// A screen. Its state lies in fields: the intent that started it, the result it sets, whether it is finishing,
    /// its content view and managed dialogs. One that an ActivityHost created is run by it (see there); one created
    /// with new has no host: starting another does nothing, and RunOnUiThread runs the action at once.
    /// </summary>
    public class Activity : ContextThemeWrapper
    {
        readonly Window window;
        readonly Dictionary<int, Dialog> dialogs = new Dictionary<int, Dialog>();

        public Activity()
        {
            window = new Window(this);
        }

        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public IWindowManager WindowManager => new Android.Views.WindowManager(Resources.DisplayMetrics);
        public Window Window => window;
        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;
        /// <summary>The intent that started the activity; null for one that was not started through an intent.</summary>
        public Intent Intent { get; set; }
        public string Title { get; set; }
        public bool IsFinishing { get; private set; }
        public View CurrentFocus => window.CurrentFocus;

        // The result that Finish hands back to the activity that started this one; the host that runs this one, and
        // the activity that started it for a result with its request code (-1 for none).
        internal Result resultCode = Result.Canceled;
        internal ActivityHost host;
        internal Activity caller;
        internal int requestCode = -1;
        readonly HashSet<View> contextMenuViews = new HashSet<View>();
        bool visible = true;

        public override void StartActivity(Intent intent) => host?.Start(this, intent, -1);

        public virtual void StartActivityForResult(Intent intent, int requestCode) => host?.Start(this, intent, requestCode);

        public void SetResult(Result resultCode) => this.resultCode = resultCode;

        public void SetVisible(bool visible) => this.visible = visible;

        public void RegisterForContextMenu(View view) => contextMenuViews.Add(view);

        /// <summary>Runs the action on the host's UI thread: at once when called there or when there is no host, else posted.</summary>
        public void RunOnUiThread(System.Action action)
        {
            if (host == null)
            {
                action();
            }
            else
            {
                host.RunOnUiThread(action);
            }
        }

        public bool RequestWindowFeature(WindowFeatures featureId) => true;

        public void SetContentView(int layoutResID) => window.SetContentView(LayoutInflater.Inflate(layoutResID, null, false));

        public virtual void SetContentView(View view) => window.SetContentView(view);

        /// <summary>The host ends the activity on its UI thread; a second call does nothing, as on Android.</summary>
        public virtual void Finish()
        {
            if (!IsFinishing)
            {
                IsFinishing = true;
                host?.End(this);
            }
        }

        public void OverridePendingTransition(int enterAnim, int exitAnim)
        {
        }

        /// <summary>
        /// The stand-in device grants what the manifest asks for and, as Android does, denies what it does not ask for;
        /// the answer comes at once.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            Permission[] results = Array.ConvertAll(permissions, p => PackageManager.Grants(p) ? Permission.Granted : Permission.Denied);
            OnRequestPermissionsResult(requestCode, permissions, results);
        }

        /// <summary>A managed dialog: created once per id by OnCreateDialog, prepared by OnPrepareDialog each time, then shown.</summary>
        public void ShowDialog(int id)
        {
            if (!dialogs.TryGetValue(id, out Dialog dialog))
            {
                dialog = OnCreateDialog(id);
                if (dialog == null)
                {
                    throw new ArgumentException("Activity#onCreateDialog did not create a dialog for id " + id);
                }
                dialogs[id] = dialog;
            }
            OnPrepareDialog(id, dialog);
            dialog.Show();
        }

        protected virtual Dialog OnCreateDialog(int id) => null;

        protected virtual void OnPrepareDialog(int id, Dialog dialog)
        {
        }

        protected internal virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected internal virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected internal virtual void OnResume()
        {
        }

        protected internal virtual void OnPause()
        {
        }

        protected internal virtual void OnStop()
        {
        }

        protected internal virtual void OnDestroy()
        {
        }

        protected virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected internal virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnLowMemory()
        {
        }

        public virtual void OnBackPressed() => Finish();

        public virtual void OnAttachedToWindow()
        {
        }

        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
        }

        public virtual bool OnContextItemSelected(IMenuItem item) => false;

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual bool OnTouchEvent(MotionEvent e) => false;

        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) => false;
    }

    /// <summary>
    /// The stand-in's host: the system's part for the app's activities. The thread that launches the first one is the UI
    /// thread, and Loop runs there what is posted to it: the creation of an activity started with its class named in the
    /// intent (OnCreate, OnStart, OnResume), the end of one that finishes (OnPause, the result handed to the activity that
    /// started it for one and is not finishing, OnStop, OnDestroy), and what RunOnUiThread posts from another thread.
    /// Loop returns when the app has nothing more to do: nothing is posted, no work waits on the thread pool, and none
    /// of the work that the app queued from the UI thread (and that work queued in turn) runs any more; the work is
    /// known by the execution context that it carries from there. Started lists what was started and the results
    /// handed back, in order. PressKey hands a key to the activity in front, as the device does.
    /// </summary>
    public sealed class ActivityHost
    {
        readonly BlockingCollection<System.Action> posted = new BlockingCollection<System.Action>();
        readonly AsyncLocal<object> appContext;
        // The host whose UI thread the work that runs belongs to, carried as appContext is.
        static readonly AsyncLocal<ActivityHost> running = new AsyncLocal<ActivityHost>();
        // The activities created and not yet destroyed, the one in front last.
        readonly List<Activity> shown = new List<Activity>();
        Thread uiThread;
        int working;

        public ActivityHost()
        {
            // Called on each thread that takes the UI thread's context up or puts it down.
            appContext = new AsyncLocal<object>(change =>
            {
                if (change.ThreadContextChanged && Thread.CurrentThread != uiThread)
                {
                    Interlocked.Add(ref working, change.CurrentValue != null ? 1 : -1);
                }
            });
        }

        public List<string> Started { get; } = new List<string>();

        /// <summary>
        /// Creates the activity of that class on this thread, which becomes the UI thread, as the launcher starts one. As
        /// Xamarin's runtime does when the app starts, HOME names the app's own data folder, and the folder that the runtime
        /// answers for Personal there (on the device, the app's files folder) is made, so the app's files land in it.
        /// </summary>
        public Activity Launch(Type activityType)
        {
            System.Environment.SetEnvironmentVariable("HOME", System.IO.Path.Combine(Android.OS.Environment.DataDirectory.Path, "data", Application.Context.PackageName));
            System.IO.Directory.CreateDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal, System.Environment.SpecialFolderOption.DoNotVerify));
            uiThread = Thread.CurrentThread;
            appContext.Value = this;
            running.Value = this;
            return Create(new Intent(Application.Context, activityType), null, -1);
        }

        public void Loop()
        {
            while (true)
            {
                if (posted.TryTake(out System.Action action, 20))
                {
                    action();
                }
                else if (ThreadPool.PendingWorkItemCount == 0 && Volatile.Read(ref working) == 0 && posted.Count == 0)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Queues the action for the UI thread of the host whose work calls this, as Android's main thread takes it; runs
        /// it at once where no host runs.
        /// </summary>
        internal static void Post(System.Action action)
        {
            if (running.Value == null)
            {
                action();
            }
            else
            {
                running.Value.posted.Add(action);
            }
        }

        internal void RunOnUiThread(System.Action action)
        {
            if (Thread.CurrentThread == uiThread)
            {
                action();
            }
            else
            {
                posted.Add(action);
            }
        }

        void Record(string line)
        {
            lock (Started)
            {
                Started.Add(line);
            }
        }

        internal void Start(Activity starter, Intent intent, int requestCode)
        {
            Record(starter.GetType().Name + " started " + (intent.Component?.ClassName ?? intent.Action) + (requestCode < 0 ? "" : " for request " + requestCode));
            if (intent.Component?.Type != null && typeof(Activity).IsAssignableFrom(intent.Component.Type))
            {
                posted.Add(() => Create(intent, starter, requestCode));
            }
        }

        Activity Create(Intent intent, Activity caller, int requestCode)
        {
            Activity activity = (Activity)Activator.CreateInstance(intent.Component.Type);
            activity.Intent = intent;
            activity.host = this;
            activity.caller = requestCode < 0 ? null : caller;
            activity.requestCode = requestCode;
            shown.Add(activity);
            activity.OnCreate(null);
            activity.OnStart();
            activity.OnResume();
            return activity;
        }

        /// <summary>The activity in front takes the key (OnKeyDown).</summary>
        public void PressKey(Keycode keyCode) => shown[shown.Count - 1].OnKeyDown(keyCode, new KeyEvent());

        internal void End(Activity activity)
        {
            posted.Add(() =>
            {
                activity.OnPause();
                if (activity.caller != null && !activity.caller.IsFinishing)
                {
                    Record(activity.GetType().Name + " gave " + activity.caller.GetType().Name + " result " + activity.resultCode + " for request " + activity.requestCode);
                    activity.caller.OnActivityResult(activity.requestCode, activity.resultCode, null);
                }
                activity.OnStop();
                activity.OnDestroy();
                shown.Remove(activity);
            });
        }
    }

    /// <summary>The app's process-wide context.</summary>
    public class Application : ContextWrapper
    {
        public static Context Context { get; } = new Application();
    }

    public abstract class Service : ContextWrapper
    {
        // What the first OnBind answered, which Android hands to every later connection.
        internal IBinder binder;

        public virtual void OnCreate()
        {
        }

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

        public abstract IBinder OnBind(Intent intent);

        public virtual void OnDestroy()
        {
        }
    }

    public enum StartCommandResult
    {
        Sticky = 1,
    }

    [Flags]
    public enum StartCommandFlags
    {
    }

    public class Dialog : Java.Lang.Object
    {
        public Dialog(Context context)
        {
            Context = context;
            Window = new Window(context);
        }

        /// <summary>The dialogs on the screen: Show puts one there and Dismiss takes it away.</summary>
        public static readonly List<Dialog> Showing = new List<Dialog>();

        public Context Context { get; }
        public Window Window { get; }

        public void SetContentView(View view) => Window.SetContentView(view);

        public void Show()
        {
            lock (Showing)
            {
                Showing.Add(this);
            }
        }

        public void Dismiss()
        {
            lock (Showing)
            {
                Showing.Remove(this);
            }
        }
    }

    /// <summary>A dialog's title, message and buttons (positive -1, negative -2, neutral -3, as Android numbers them).</summary>
    public class AlertDialog : Dialog
    {
        public const int ThemeDeviceDefaultDark = 4;

        AlertDialog(Context context) : base(context)
        {
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog;

            public Builder(Context context)
            {
                dialog = new AlertDialog(context);
            }

            public Builder SetTitle(string title)
            {
                dialog.SetTitle(title);
                return this;
            }

            public Builder SetMessage(string message)
            {
                dialog.SetMessage(message);
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                dialog.cancelable = cancelable;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(-1, text, handler);

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(-2, text, handler);

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(-3, text, handler);

            Builder SetButton(int which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.SetButton(which, text, handler);
                return this;
            }

            public AlertDialog Create() => dialog;

            public AlertDialog Show()
            {
                dialog.Show();
                return dialog;
            }
        }

        string title;
        string message;
        bool cancelable = true;
        readonly string[] texts = new string[3];
        readonly EventHandler<DialogClickEventArgs>[] handlers = new EventHandler<DialogClickEventArgs>[3];

        public void SetTitle(string title) => this.title = title;

        public void SetMessage(string message) => this.message = message;

        /// <summary>Sets the positive button.</summary>
        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(-1, text, handler);

        /// <summary>A tap on the button (positive -1, negative -2, neutral -3): its handler runs and the dialog closes.</summary>
        public void Tap(int which)
        {
            handlers[-which - 1]?.Invoke(this, new DialogClickEventArgs(which));
            Dismiss();
        }

        void SetButton(int which, string text, EventHandler<DialogClickEventArgs> handler)
        {
            texts[-which - 1] = text;
            handlers[-which - 1] = handler;
        }
    }

    [Flags]
    public enum NotificationDefaults
    {
        All = -1,
    }

    [Flags]
    public enum NotificationFlags
    {
        AutoCancel = 0x10,
    }

    public class Notification : Java.Lang.Object
    {
        readonly int icon;
        readonly string tickerText;
        string contentTitle;
        string contentText;

        public Notification(int icon, string tickerText)
        {
            this.icon = icon;
            this.tickerText = tickerText;
        }

        public NotificationDefaults Defaults { get; set; }
        public NotificationFlags Flags { get; set; }
        public PendingIntent ContentIntent { get; set; }

        public void SetLatestEventInfo(Context context, string contentTitle, string contentText, PendingIntent contentIntent)
        {
            this.contentTitle = contentTitle;
            this.contentText = contentText;
            ContentIntent = contentIntent;
        }
    }

    /// <summary>Keeps the notifications posted, by id; a newer one replaces the one of the same id.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        readonly Dictionary<int, Notification> posted = new Dictionary<int, Notification>();

        public void Notify(int id, Notification notification) => posted[id] = notification;
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 0x8000000,
        Immutable = 0x4000000,
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        readonly Intent intent;

        PendingIntent(Intent intent)
        {
            this.intent = intent;
        }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(intent);
        }
    }
}
