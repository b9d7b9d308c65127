using System.Xml;

namespace nornedex.General.Forms
{
    /// <summary>
    /// A server endpoint given by its configuration element.
    /// </summary>
    public class XmlProfile : ServerEndpoint
    {
        public XmlProfile(XmlElement element)
        {
        }
    }
}
