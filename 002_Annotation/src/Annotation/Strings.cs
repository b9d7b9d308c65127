using System;

namespace Annotation
{
    /// <summary>
    /// This part's table of hidden strings. Its embedded resource is not in the source, so, as with the other
    /// parts' tables without their resource, every read fails; nothing here decodes.
    /// </summary>
    internal static class Strings
    {
        internal static string Get(int offset)
        {
            throw new InvalidOperationException("hidden string " + offset + ": the part's string resource is not in the source");
        }
    }
}
