/*
 * Subclass of HostViewBase that only passes an Android Context to its base.
 */
using Android.Content;

namespace App
{
    public class ContextViewHost : HostViewBase
    {
        public ContextViewHost(Context context) : base(context)
        {
        }
    }
}
