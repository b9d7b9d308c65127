using System.Xml;

namespace App
{
    /// <summary>
    /// Takes the values an export writes for each configured node, one at a time.
    /// </summary>
    public interface IAttributeWriter
    {
        void WriteValue(XmlNode node, bool isAttribute, string name, object value);

        void AddSeparator();
    }
}
