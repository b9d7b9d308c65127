namespace Annotation
{
    public enum StyleUnit
    {
        Default,
        Regular = Default,
        Normal = Default,
        Bold,
        Dip,
    }
}
