using System;
using System.Xml;

namespace Annotation
{
    /// <summary>The result of the popup for an icon placed in live drawing mode, with the asset and the tapped point.</summary>
    public delegate void LiveDrawingHandler(int assetListItemId, Guid assetListItemGuid, int popupTemplateId, XmlDocument result, IntPoint tappedPoint);
}
