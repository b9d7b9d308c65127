using System.Xml;

namespace nornedex.General.Forms
{
    /// <summary>
    /// A server endpoint read from its configuration element, whose text is the address.
    /// </summary>
    public class XmlProfile : ServerEndpoint
    {
        public XmlProfile(XmlElement element)
        {
            Address = element.InnerText.Trim();
        }
    }
}
