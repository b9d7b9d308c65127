/*
 * Static helpers that read typed values from XML attributes, find and copy nodes, and build,
 * clone, replace or split elements in System.Xml DOM documents. The typed getters share one
 * pattern: a null element, an empty or missing attribute, or (for int and decimal) unparsable text
 * yields the caller's default. The cloning helpers build new elements inside the target parent's
 * own document, so the results can be appended there directly. SplitDocument and AppendElementCopy
 * delegate to CloneElement, and GetAttributeText and GetTimeSpanAttribute build on ReadAttribute.
 */
using System;
using System.Text;

using System.Xml;
using System.Xml.XPath; 

using System.Collections;

using System.Drawing;

using System.Collections.ObjectModel;

using nornedex.General.Utilities;

namespace App.Configuration
{
	/// <summary>
	/// Marker attribute whose constructor discards its string, so applying it stores no data.
	/// </summary>
	class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute( string str )
		{
		}
	}


	public class XmlHelper
	{
		#region tests

		public static bool IsValidXmlName( string sName )
		{
			// XmlConvert.VerifyName throws on null, empty or invalid names, so every exception
			// means the name is not a valid XML name.
			try
			{
				XmlConvert.VerifyName( sName );

				return true;
			}
			catch ( Exception e )
			{
				return false;
			}
		}

	#endregion


		public static void CopyAttributeFromDocument( XmlElement element, string attrName, XmlDocument config )
		{
			// Takes the first attribute with this name anywhere in config and copies it only when
			// it has a non-empty value, so an existing attribute on element is never cleared.
			string val = GetFormattedValue( config, attrName );
			if ( !string.IsNullOrEmpty( val ) )
				element.SetAttribute( attrName, val );
		}

		#region xml find nodes

		public static string GetNodeText( XmlElement element, string query )
		{
			XmlNode node = element.SelectSingleNode( query );

			if ( node != null )
				return node.InnerText;

			return "";
		}

		public static string GetNodeText( XmlNode element, string query )
		{
			XmlNode node = element.SelectSingleNode( query );

			if ( node != null )
				return node.InnerText;

			return "";
		}

		/// <summary>
		/// The text of the child that the query selects, or def when there is none.
		/// </summary>
		public static string GetBaseXmlChildElementText( XmlElement element, string query, string def )
		{
			XmlNode node = element.SelectSingleNode( query );

			if ( node != null )
				return node.InnerText;

			return def;
		}

		public static string GetFormattedValue( XmlDocument config, string _AttrName )
		{
			// The query "//@name" matches the attribute at any depth, and only the first match in
			// document order is used; a missing or empty attribute gives "".
			XmlNode node = config.SelectSingleNode( string.Format( "//@{0}", _AttrName ) );
			if ( node != null )
			{
				if ( !string.IsNullOrEmpty( node.Value ) )
					return node.Value;
			}
			return "";
		}

		#endregion

		#region

		public static XmlElement ToXmlElement( XPathNavigator another )
		{
			if ( another != null )
			{
				XmlDocument outer = new XmlDocument();

				// Serializes the navigator's node and parses it again, so the returned element
				// belongs to a new document and must be imported before it is appended to another
				// one.
				outer.LoadXml( another.OuterXml );

				return outer.DocumentElement;
			}

			return null;
		}

		#endregion

		#region child value table

		public static System.Collections.Hashtable GetChildValueTable( XmlDocument config, string def )
		{
			System.Collections.Hashtable ht = new System.Collections.Hashtable();

			if ( config != null )
			{
				foreach ( XmlNode childNode in config.SelectNodes( @"*[1]/*" ) )
				{
					// With duplicate child names, the first one in document order wins and later
					// ones are skipped.
					if ( !ht.ContainsKey( childNode.Name ) )
						ht.Add( childNode.Name, childNode.InnerText );
				}
			}

			// def is used when personBaseRef is absent.
			if ( ht[ "personBaseRef" ] == null )
				ht[ "personBaseRef" ] = def;

			return ht;
		}

		#endregion

		#region attribute getters with default values

		#region boolean

		//bool
		public static bool GetBoolAttribute( XmlElement element, string query, bool def )
		{
			if ( element != null )
			{
				// GetAttribute gives "" for a missing attribute, and matching is case-insensitive:
				// "Yes" gives true, "N" gives false, but "true" or "1" fall through to def.
				string attribStr = element.GetAttribute( query ).ToLower();

				if ( attribStr == "yes" || attribStr == "y" || attribStr == "t" )
					return true;

				if ( attribStr == "no" || attribStr == "n" )
					return false;
			}

			return def;
		}

		#endregion

		#region decimal, int...

		public static decimal GetDecimalAttribute( XmlElement element, string query, decimal def )
		{
			if ( element != null )
			{
				string attrStr = element.GetAttribute( query);

				if ( !string.IsNullOrEmpty( attrStr ) )
				{
					decimal dec = def;
					// TryParse uses the current culture, so "1,5" parses as 1.5 only where the
					// comma is the decimal separator; anything unparsable returns def.
					if ( decimal.TryParse( attrStr, out dec ) )
						return dec;
				}
			}

			return def;
		}

		public static int GetIntAttribute( XmlElement element, string query, int def )
		{
			if ( element != null )
			{
				string attrStr = element.GetAttribute( query);

				if ( !string.IsNullOrEmpty( attrStr ) )
				{
					int tmp = def;
					if ( int.TryParse( attrStr, out tmp ) )
						return tmp;
				}
			}

			return def;
		}

		#endregion

		#region guid

		//guid...
		public static Guid GetGuidAttribute( XmlElement element, string query )
		{
			if ( element != null )
			{
				string attrStr = element.GetAttribute( query );
				// The Guid constructor throws a FormatException on malformed text; only a missing
				// or empty attribute gives Guid.Empty.
				if ( !string.IsNullOrEmpty( attrStr ) )
					return new Guid( attrStr );
			}

			return Guid.Empty;
		}

		#endregion

		#region color

		//color
		public static Color GetColorAttribute( XmlElement element, string query, Color def )
		{
			if ( element != null )
			{
				string attrStr = element.GetAttribute( query );

				if ( !string.IsNullOrEmpty( attrStr ) )
					return Misc.ParseColor( attrStr );
			}

			return def;
		}

		public static float GetFloatAttribute( XmlElement element, string query, float def )
		{
			if ( element != null )
			{
				string attrStr = element.GetAttribute( query  );

				// decimal.Parse throws on text that is not a number, so only a missing attribute
				// falls back to def.
				if ( attrStr != "" )
					return (float)decimal.Parse( attrStr );
			}

			return def;
		}

		#endregion

		#region string auto-convert

		public static string ReadAttribute( XmlElement element, string query )
		{
			return ReadAttribute( element, query, null);
		}

		public static string ReadAttribute( XmlElement element, string query, string def )
		{
			if ( element != null )
			{
				string attrStr = element.GetAttribute( query  );

				if ( !string.IsNullOrEmpty( attrStr ) )
					return attrStr;
			}

			return def;
		}

		public static string GetAttributeText( XmlElement element, string key, string def, string valq )
		{

			// Reads the suffixed attribute first, then the plain key, then def: with key "title"
			// and valq "_de" it tries "title_de", then "title".
			string query = !string.IsNullOrEmpty(valq) ? key + valq : key;

			return ReadAttribute( element, query, ReadAttribute( element, key, def ) );
		}

		public static TimeSpan GetTimeSpanAttribute( XmlElement element, string key, string def )
		{
			return TimeHelper.durStringToTimespan( ReadAttribute( element, key, def ) );
		}

		#endregion

		#endregion

		#region xml node manipulation

		public static XmlElement AppendElement( XmlDocument config, XmlElement node, string name, int val)
		{
			return AppendElement( config, node, name, val.ToString() );
		}

		public static XmlElement AppendElement( XmlDocument config, XmlElement node, string name)
		{
			return AppendElement( config, node, name, null);
		}

		public static XmlElement AppendElement( XmlDocument config, XmlElement node, string name, string val)
		{
			XmlElement n = config.CreateElement(name);

			// A null or empty val leaves the element without text content.
			if (!string.IsNullOrEmpty(val))
				n.InnerText = val;

			node.AppendChild( n );

			return n;
		}

		public static XmlElement AppendElement( XmlDocument config, XmlElement node, string name, string val, string ns)
		{
			XmlElement n = config.CreateElement(name, ns);
			// Unlike the overload without a namespace, the text is assigned even when val is
			// empty.
			n.InnerText = val;
			node.AppendChild( n );

			return n;
		}

		#endregion

		#region delete matching elements

		public static void RemoveMatchingElements( XmlElement el, string xpath )
		{
			Collection<XmlElement> todelete = new Collection<XmlElement>();

			// Matches are collected first so the removals do not disturb the node list being
			// enumerated; the xpath must select only elements, since each match is cast to
			// XmlElement.
			foreach ( XmlElement n in el.SelectNodes( xpath ) )
			{
				todelete.Add( n );
			}

			foreach ( XmlElement child in todelete )
			{
				child.ParentNode.RemoveChild( child );
			}
		}

		#endregion

		#region xml document helpers

		public static XmlElement AppendElementCopy( XmlDocument doc, XmlElement lastInsertedChild, XmlElement prevsibling )
		{
			// Clones prevsibling into lastInsertedChild and inserts it as that element's first
			// child; doc is not used.
			return CloneElement( lastInsertedChild, prevsibling, false );
		}

		/// <summary>
		/// Import an XML element into the parent's document and append it to the parent.
		/// </summary>
		/// <param name="deep">True to import the element's child nodes as well</param>
		public static XmlElement ImportAndAppendElement( XmlElement parent, XmlElement element, bool deep )
		{
			// ImportNode copies the element into parent's document and leaves the source element
			// where it was.
			XmlElement newElement = parent.OwnerDocument.ImportNode( element, deep ) as XmlElement;
			XmlNode newNode = parent.AppendChild( newElement );	// same node as newElement
			return newElement;
		}

		/// <summary>
		/// Clone an XML element and append it to a parent.
		/// </summary>
		public static XmlElement CloneElement( XmlElement parent, XmlElement element )
		{
			return CloneElement( parent, element, true );
		}

		public static XmlElement CloneElement( XmlElement parent, XmlElement element, bool append )
		{
			XmlDocument ownerDocument = parent.OwnerDocument;
			XmlElement newElement = ownerDocument.CreateElement( element.Name );
			// InnerXml is copied as text and parsed again inside the new document, which lets the
			// children cross between documents.
			newElement.InnerXml = element.InnerXml;

			foreach( XmlAttribute attr in element.SelectNodes( "@*" ) )
				newElement.SetAttribute( attr.Name, attr.Value );

			if ( append == true )
			{
				XmlNode newNode = parent.AppendChild( newElement );
				return newElement;
			}

			// When append is false the clone goes in as the parent's first child.
			parent.PrependChild( newElement );

			return newElement;
		}

		public static XmlElement CloneElementAppend( XmlElement parent, XmlElement element )
		{
			XmlDocument ownerDocument = parent.OwnerDocument;
			// Copies only the name and attributes; the child nodes and text are left out.
			XmlElement newElement = ownerDocument.CreateElement(element.Name);

			foreach (XmlAttribute attr in element.SelectNodes("@*"))
			{
				newElement.SetAttribute(attr.Name, attr.Value);
			}

			XmlNode newNode = parent.AppendChild( newElement );	// same node as newElement
			return newElement;
	  }

		public static XmlElement ReplaceElement( XmlElement parent, XmlElement element )
		{
			XmlElement insertElement = null;

			XmlElement newElement	= parent.OwnerDocument.CreateElement(element.Name);

			newElement.InnerXml		= element.InnerXml;

			foreach (XmlAttribute attr in element.SelectNodes("@*"))
			{
				newElement.SetAttribute(attr.Name, attr.Value);
			}

			XmlNodeList aNodes = parent.SelectNodes("*");

			// Only the first child element with the same name is replaced; the new element is
			// inserted after it before the old one is removed, so it keeps the old position.
			for ( int i = 0; i < aNodes.Count; i++ )
			{
				if ( aNodes[i].Name == element.Name )
				{
					insertElement = aNodes[i] as XmlElement;

					XmlElement newNode = parent.InsertAfter( newElement, insertElement ) as XmlElement;

					parent.RemoveChild(insertElement);

					return newNode;
				}
			}

			// If no child has that name, the new element is added at the end.
			return (parent.AppendChild(newElement) as XmlElement);
		}

		public static XmlElement GetOrCreateElement( XmlDocument ownerDocument, XmlElement parent, string elementName, string nsUri, string nsPrefix, XmlNamespaceManager ns )
		{
			string fullName = ( !string.IsNullOrEmpty( nsPrefix ) ) ? nsPrefix + ":" : "";

			fullName += elementName;
			
			// The prefix must be registered in ns, otherwise SelectSingleNode throws; a new
			// element is created in nsUri only when no match exists.
			XmlElement node = (parent.SelectSingleNode(fullName, ns) as XmlElement);

			if ( node == null )
			{
				node = ownerDocument.CreateElement(elementName, nsUri);

				XmlNode newNode = parent.AppendChild(node);
			}

			return node;
		}

		public static XmlElement AppendElementWithAttribute( XmlDocument doc, XmlElement parent, string elementName, string name, string value )
		{
			XmlElement newElement = doc.CreateElement(elementName);

			newElement.SetAttribute(name, value);

			XmlNode newNode = parent.AppendChild(newElement);

			return newElement;
		}

		public static void AppendNodeValue( StringBuilder sb, XmlDocument doc, string path, string alternate)
		{
			if (doc != null & !string.IsNullOrEmpty(path) )
			{
				XmlNode node = doc.SelectSingleNode(string.Format("//@{0}", path));

				if ( node != null )
				{
					if ( !string.IsNullOrEmpty( node.Value ) )
					{
						if (!string.IsNullOrEmpty(alternate))
						{
							// alternate is a format string with a {0} placeholder for the value;
							// when it is given it replaces the plain value.
							sb.Append( string.Format( alternate, node.Value ) );
							return;
						}
						sb.Append(node.Value);
					}
				}
			}
		}

		public static void SetAttributeWithBackup( XmlElement element, string key, string updatedAttr )
		{
			if ( element != null )
			{
				if ( element.HasAttribute( key ))
				{
					// The old value is kept under a name like key_WAS_ followed by a timestamp,
					// with colons replaced by underscores so the timestamp fits into the attribute
					// name.
					element.SetAttribute(key + "_WAS_" + TimeHelper.formatDateTimeExacterCanon( DateTime.Now ).Replace( ':', '_' ), ReadAttribute(element, key));
				}

				element.SetAttribute(key, updatedAttr);
			}
		}

		public static Collection<XmlDocument> SplitDocument(XmlDocument doc, int everyN)
		{
			Collection<XmlDocument> docs = new Collection<XmlDocument>();

			int counter = (doc.DocumentElement.SelectNodes("*") as XmlNodeList).Count;

			XmlDocument newDoc = null;

			int eachN = 0;

			foreach ( XmlElement node in doc.DocumentElement.SelectNodes("*") )
			{
				// everyN must be positive, because zero throws in the modulo; with 5 children and
				// everyN 2 the result is 3 documents holding 2, 2 and 1 children.
				if (eachN % everyN == 0)
				{
					newDoc = new XmlDocument();
					// Each part gets a root with the same name and the same attributes as the
					// source root; a root with no element children gives an empty collection.
					newDoc.LoadXml("<" + doc.DocumentElement.Name + "/>");

					foreach ( XmlAttribute attrC in doc.DocumentElement.Attributes )
					{
						newDoc.DocumentElement.SetAttribute( attrC.Name, attrC.Value );
					}

					docs.Add(newDoc);
				}

				XmlHelper.CloneElement( newDoc.DocumentElement, node );

				eachN++;
			}

			return docs;
		}

		#endregion

	}
}
