namespace Annotation
{
    /// <summary>Loads the image of an AsyncImageView, and lets go of the view once it is detached.</summary>
    public abstract class ImageLoader
    {
        public abstract void Load(AsyncImageView view, long imageId, int height, int width);

        public abstract void Release(AsyncImageView view);
    }
}
