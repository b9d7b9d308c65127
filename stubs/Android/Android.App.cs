// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
using System;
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
    }

    public class Activity : ContextWrapper
    {
        readonly Window window = new Window();
        View contentView;
        bool finishing;

        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public IWindowManager WindowManager => new Android.Views.WindowManager(Resources.DisplayMetrics);
        public Window Window => window;
        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

        public virtual void StartActivityForResult(Intent intent, int requestCode)
        {
        }

        /// <summary>There is no UI thread here: the action runs at once on the calling thread.</summary>
        public void RunOnUiThread(System.Action action)
        {
            action();
        }
        public bool RequestWindowFeature(WindowFeatures featureId) => true;

        public void SetContentView(int layoutResID) => contentView = LayoutInflater.Inflate(layoutResID, null, false);

        public virtual void SetContentView(View view) => contentView = view;

        public string Title { get; set; }

        public virtual void OnAttachedToWindow()
        {
        }

        public void Finish() => finishing = true;

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
        }

        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) => false;
    }

    public class Dialog : Java.Lang.Object
    {
        View contentView;
        bool showing;

        public Dialog(Context context)
        {
        }

        public Window Window { get; } = new Window();

        public void SetContentView(View view) => contentView = view;

        public void Show() => showing = true;

        public void Dismiss() => showing = false;
    }

    public class AlertDialog : Dialog
    {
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
                dialog.title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                dialog.message = message;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(-1, text, handler);

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(-2, text, handler);

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(-3, text, handler);

            Builder SetButton(int which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.handlers[-which - 1] = handler;
                return this;
            }

            public AlertDialog Show()
            {
                dialog.Show();
                return dialog;
            }
        }

        string title;
        string message;
        readonly EventHandler<DialogClickEventArgs>[] handlers = new EventHandler<DialogClickEventArgs>[3];
    }
}
