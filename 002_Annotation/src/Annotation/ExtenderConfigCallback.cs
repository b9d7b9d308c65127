namespace Annotation
{
    /// <summary>Configures a tool once it is attached to the image view.</summary>
    public delegate void ExtenderConfigCallback(IMapTool extender);
}
