using System.Xml;
using System.Collections.Specialized;

namespace Storage
{
  public class ConfigXmlBuilder
  {
    /// <summary>
    /// Returns a document built from a fixed template held in the string table. The template's root
    /// element gets one attribute per non-empty "key=value" line in the section's text property. A
    /// null section or missing property leaves the template as loaded.
    /// </summary>
    public static XmlDocument BuildXmlDocument(ItemRecord2 section)
    {
      string text = (section != null) ? section.ReadAttribute(StringTable.ReadString(1), "") : "";
      XmlDocument xmlDocument = new XmlDocument();
      xmlDocument.LoadXml(StringTable.ReadString(38));
      // Strips a string-table substring from the text, then splits it on newlines and drops the
      // empty lines.
      StringCollection stringCollection = Storage.ConfigXmlBuilder.SplitToCollection(text, StringTable.ReadString(61), "", '\n', true);
      if (stringCollection != null && stringCollection.Count > 0)
      {
        foreach (string line in stringCollection)
        {
          if (!string.IsNullOrEmpty(line))
          {
            // The line is split on every '='. Only the first two parts are used, so "a=b=c" sets
            // attribute a to "b". A line without '=' sets an empty value.
            string[] array = line.Split(new char[]
            {
              '='
            });
            if (array.Length >= 1)
            {
              string attributeName = array[0].Trim();
              // SetAttribute overwrites any existing attribute, so when a key repeats, the last
              // line wins.
              xmlDocument.DocumentElement.SetAttribute(attributeName, (array.Length > 1) ? array[1].Trim() : "");
            }
          }
        }
      }
      return xmlDocument;
    }

    /// <summary>
    /// Returns an empty collection, never null, for null or empty text. The replacement runs before
    /// splitting, so it can remove characters such as '\r'. Example: "a\r\n\nb" with oldValue "\r",
    /// newValue "", separator '\n' and skipEmpty true gives ["a", "b"].
    /// </summary>
    public static StringCollection SplitToCollection(string text, string oldValue, string newValue, char separator, bool skipEmpty)
    {
      StringCollection stringCollection = new StringCollection();
      if (!string.IsNullOrEmpty(text))
      {
        if (!string.IsNullOrEmpty(oldValue))
        {
          text = text.Replace(oldValue, newValue);
        }
        string[] array = text.Split(new char[]
        {
          separator
        });
        string[] array2 = array;
        for (int i = 0; i < array2.Length; i++)
        {
          string part = array2[i];
          if (!string.IsNullOrEmpty(part) || !skipEmpty)
          {
            stringCollection.Add(part);
          }
        }
      }
      return stringCollection;
    }

  }
}
