using System;

namespace App
{
    /// <summary>
    /// The style of a font: Bold adds weight, Dip says that the size is in density-independent
    /// pixels rather than scaled points.
    /// </summary>
    [Flags]
    public enum StyleUnit
    {
        Regular = 0,
        Bold = 1,
        Dip = 2
    }
}
