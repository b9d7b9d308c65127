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

        /// <summary>
        /// Whether the content scrolls into view on its own; the tab bar turns it off.
        /// </summary>
        public bool AutoScroll { get; set; } = true;
    }
}
