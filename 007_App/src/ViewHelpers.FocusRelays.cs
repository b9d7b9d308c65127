using Android.Views;

namespace App
{
    public partial class ViewHelpers
    {
        /// <summary>
        /// Hands a view's focus change on to the handler that BindFocusChange was given.
        /// </summary>
        internal class FocusChangeRelay
        {
            public System.EventHandler<View.FocusChangeEventArgs> Handler;

            public void OnFocusChanged(object sender, View.FocusChangeEventArgs e)
            {
                if (Handler != null)
                {
                    Handler(sender, e);
                }
            }
        }

        /// <summary>
        /// Hands a view's focus change on to the handler that BindFocusChangeTracked was given.
        /// </summary>
        internal class FocusChangeTrigger
        {
            public System.EventHandler<View.FocusChangeEventArgs> FocusChanged;

            public void OnFocusChanged(object sender, View.FocusChangeEventArgs e)
            {
                if (FocusChanged != null)
                {
                    FocusChanged(sender, e);
                }
            }
        }
    }
}
