namespace Annotation
{
    /// <summary>A tap on the image: the overlay colour under it (RGB, -1 off the overlay) and the bitmap point; true when the image was switched.</summary>
    public delegate bool TouchResponder(int colour, int x, int y);
}
