// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
using Android.Content;

namespace Android.App
{
    public class Activity : ContextWrapper
    {
        public virtual void StartActivityForResult(Intent intent, int requestCode)
        {
        }

        /// <summary>There is no UI thread here: the action runs at once on the calling thread.</summary>
        public void RunOnUiThread(System.Action action)
        {
            action();
        }
    }
}
