/*
 * Provides a view that reports its current width and height as Dimensions, and a helper that shows
 * a titled alert dialog.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;


namespace Annotation {
  public class SizeView : View {
    public SizeView(Context context) : base(context) {
    }

    public Dimensions Size {
      get {
        return new Dimensions(this.Width, this.Height);
      }
      set {
      }
    }
  }

  public class Dialogs {
    public Dialogs() {
    }

    /// <summary>
    /// Show does not wait for the user, so Ok comes back at once, before the dialog is dismissed.
    /// </summary>
    public static MessageResult ShowAlert(Context context, string message, string title) {
      Android.App.AlertDialog dialog = new AlertDialog.Builder(context).SetTitle(title).SetMessage(message).Show();
      return MessageResult.Ok;
    }
  }
}
