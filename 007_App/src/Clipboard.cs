using Android.Content;

namespace App
{
    /// <summary>
    /// Puts text on the device clipboard.
    /// </summary>
    public static class Clipboard
    {
        public static void CopyText(Context context, string text)
        {
            ClipboardManager clipboard = (ClipboardManager)context.GetSystemService(Context.ClipboardService);
            clipboard.PrimaryClip = ClipData.NewPlainText(text, text);
        }
    }
}
