using Android.Content;
using Android.Widget;

namespace App
{
    /// <summary>
    /// An image shown as a button: it holds a bitmap and raises Click like any view.
    /// </summary>
    public class ActionButton : ImageView
    {
        public ActionButton(Context context) : base(context)
        {
        }
    }
}
