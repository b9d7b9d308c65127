using System.Xml;

namespace Tests
{
    /// <summary>The root element of the XML text a test gives.</summary>
    static class XmlText
    {
        public static XmlElement Element(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement;
        }
    }
}
