using System.Xml;

namespace App
{
    public class AttributedElementBuilder : PageLinkItem
    {
        public AttributedElementBuilder(ControlNode context, XmlElement element, bool enabled)
            : base(context, element, enabled)
        {
        }

        /// <summary>
        /// The base element is built first so the extra attribute is appended to it; an unset value
        /// is written as an empty attribute, not left out.
        /// </summary>
        public override XmlElement BuildXml(XmlDocument document)
        {
            XmlElement result = base.BuildXml(document);
            XmlAttribute attribute = document.CreateAttribute(StringDecoder.DecodeString(7172));
            attribute.Value = ReadAttribute(StringDecoder.DecodeString(107212), "");
            result.Attributes.Append(attribute);
            return result;
        }
    }
}
