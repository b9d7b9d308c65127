// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
namespace Android.Support.V4.Content
{
    public class FileProvider
    {
        /// <summary>A content URI under the authority for the file, as the provider builds it.</summary>
        public static Android.Net.Uri GetUriForFile(Android.Content.Context context, string authority, Java.IO.File file)
        {
            return Android.Net.Uri.Parse("content://" + authority + "/" + System.IO.Path.GetFileName(file.Path));
        }
    }

    public static class ContextCompat
    {
        /// <summary>The stand-in device has granted what the app's manifest asks for, and no other permission.</summary>
        public static Android.Content.PM.Permission CheckSelfPermission(Android.Content.Context context, string permission)
        {
            if (permission == null)
            {
                throw new System.ArgumentException("permission is null");
            }
            return Android.Content.PM.PackageManager.Grants(permission) ? Android.Content.PM.Permission.Granted : Android.Content.PM.Permission.Denied;
        }
    }
}

namespace Android.Support.V4.View
{
    public static class MenuItemCompat
    {
        public static void SetShowAsAction(Android.Views.IMenuItem item, int actionEnum)
        {
        }

        public static Android.Views.IMenuItem SetActionView(Android.Views.IMenuItem item, Android.Views.View view) => item;
    }
}

namespace Android.Support.V4.Widget
{
    public static class TextViewCompat
    {
        public const int AutoSizeTextTypeUniform = 1;

        public static void SetAutoSizeTextTypeWithDefaults(Android.Widget.TextView textView, int autoSizeTextType)
        {
        }
    }
}

namespace Android.Support.V4.App
{
    public static class ActivityCompat
    {
        /// <summary>
        /// Only after the user has refused a permission does Android ask for a rationale: the stand-in's user refuses none
        /// (what the manifest does not ask for, the system refuses, with no rationale).
        /// </summary>
        public static bool ShouldShowRequestPermissionRationale(Android.App.Activity activity, string permission) => false;
    }

    public class Fragment : Java.Lang.Object
    {
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager manager;
        readonly System.Collections.Generic.Dictionary<string, Fragment> added = new System.Collections.Generic.Dictionary<string, Fragment>();

        internal FragmentTransaction(FragmentManager manager)
        {
            this.manager = manager;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            added[tag] = fragment;
            return this;
        }

        public int Commit()
        {
            foreach (var pair in added)
            {
                manager.Fragments[pair.Key] = pair.Value;
            }
            return 0;
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal readonly System.Collections.Generic.Dictionary<string, Fragment> Fragments = new System.Collections.Generic.Dictionary<string, Fragment>();

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
    }

    public class FragmentActivity : Android.App.Activity
    {
        public FragmentManager SupportFragmentManager { get; } = new FragmentManager();
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
        public bool SupportRequestWindowFeature(int featureId) => true;
    }
}
