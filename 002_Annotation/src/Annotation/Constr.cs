namespace Annotation
{
    internal static class Constr
    {
        /// <summary>The log tag of the drawing tools.</summary>
        public const string LOGTAG = "Annotation";
    }
}
