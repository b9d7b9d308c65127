using Android.Content;
using Android.Widget;

namespace App
{
    /// <summary>
    /// The scrolling root of a form screen. ChangesWereMade is set while a field is being drawn
    /// on, so the form can tell that its content is changing.
    /// </summary>
    public class FormLayout : ScrollView
    {
        public FormLayout(Context context) : base(context)
        {
        }

        public bool ChangesWereMade { get; set; }
    }
}
