using Android.Content;
using Android.Widget;

namespace App
{
    /// <summary>
    /// The container that field views are placed in; ContextViewHost is the one that is built.
    /// </summary>
    public abstract class HostViewBase : LinearLayout
    {
        public HostViewBase(Context context) : base(context)
        {
        }
    }
}
