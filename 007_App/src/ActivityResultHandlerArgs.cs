namespace App
{
    /// <summary>
    /// Receives an activity's result. Only ViewHelpers.AttachActivityResultHandler names it, and
    /// nothing calls that.
    /// </summary>
    public delegate void ActivityResultHandlerArgs(int requestCode, Android.App.Result resultCode, Android.Content.Intent data);
}
