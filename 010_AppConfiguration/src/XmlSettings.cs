/*
 * Wraps an XmlDocument that is either loaded from the config directory or supplied by the caller,
 * and answers XPath queries against it. Both constructors locate a header element through a
 * string-table path. GetSetting and GetValueOrDefault query relative to that element and return an
 * empty string when the header or the node is missing. Both fall back from element text to an
 * attribute. The other members query or expose the whole document instead.
 */
using System.IO;
using System.Xml;
using nornedex.General.Utilities;
using System;

namespace App.Configuration
{
public class XmlSettings
{
    XmlDocument _document;
    XmlElement _header;


    const string HeaderElementName = "Header";

    public XmlSettings(string fileName)
    {
        string configDirectory = Misc.GetConfigDirectory();
        _document = new XmlDocument();
        // A null resolver keeps Load from fetching external DTDs or entities.
        _document.XmlResolver = null;
        // The name is lowercased before it is combined with the directory, so on case-sensitive
        // file systems the file must have a lowercase name.
        _document.Load(Path.Combine(configDirectory,fileName.ToLower()));

        LoadHeader();
    }

    public XmlSettings(XmlDocument document)
    {
        _document = document;
        LoadHeader();

    }

    private void LoadHeader()
    {
        // If no node matches, _header stays null and the header getters return empty strings; a
        // matched node that is not an element makes the cast throw.
        _header =
        (XmlElement)_document.SelectSingleNode(StringTable.ReadString(99));
    }


    public string GetSetting(string xpath)
    {
        if (_header==null)
            return "";

        XmlNode node = _header.SelectSingleNode((xpath));

        if (node == null)
            return "";

        string value = node.InnerText;
        // Empty inner text falls back to an attribute named by a string-table entry, in no
        // namespace.
        if (value == "")
               value = ((XmlElement)node).GetAttribute(StringTable.ReadString(28), "");
        return value;
    }

    public string GetValueOrDefault(string xpath, string prefix)
    {
        if (_header == null)
            return "";

		XmlElement element = _header.SelectSingleNode((xpath)) as XmlElement;

        if (element==null)
            return "";

		// The element's inner text is passed as the default along with the prefix; a null or empty
		// result triggers a second lookup with an empty default.
		string value = XmlHelper.GetAttributeText(element
		                                                  ,StringTable.ReadString(116)
		                                                 , element.InnerText,prefix);


        if (String.IsNullOrEmpty(value))
	        value = XmlHelper.GetAttributeText(element,
	                                                                                              StringTable.ReadString(28)
	                                                                                             , "",prefix);

		return value;
    }



    public string GetInnerXml(string xpath)
    {

        // This queries from the document root rather than the header, and a missing node yields an
        // empty string.
        XmlNode node = _document.SelectSingleNode(xpath);

        if (node != null)
            return (node).InnerXml;
        else
            return "";
    }

    public XmlNodeList GetNodes(string xpath)
    {

        return _document.SelectNodes(xpath);

    }

    public XmlElement SelectElement(string name)
    {

        return (XmlElement)_document.SelectSingleNode(name);
    }

    public XmlElement CreateElement(string name)
    {

        return _document.CreateElement(name);
    }


    public XmlDocument Document
    {
        get { return _document; }
    }

    public XmlElement Root
    {
        get { return _document.DocumentElement; }
    }



}
}
