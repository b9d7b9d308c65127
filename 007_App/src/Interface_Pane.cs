/*
 * Declares interfaces that name pages and render a page into an Android ViewGroup using a provider
 * and a writer.
 */
namespace App
{
    public interface IPageSource
    {
        string GetName();
        string[] GetNames();
    }

    public interface IPageRenderer
    {
        void Render(Android.Views.ViewGroup target, IPageProvider provider, PageRenderHandler handler, IAttributeWriter writer, int pageRepeatListId);
    }
}
