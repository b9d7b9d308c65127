namespace App
{
    /// <summary>
    /// Shows a stored image in an image button, or clears it.
    /// </summary>
    public interface IImageSlotHolder
    {
        void ClearImage(ActionButton button);
        void SetImage(ActionButton button, long imageId, int width, int height);
    }
}
