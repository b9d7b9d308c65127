using System;

namespace Annotation
{
    /// <summary>An icon was moved to a new bitmap point.</summary>
    public delegate void IconMovedHandler(int order, Guid groupId, IntPoint position);
}
