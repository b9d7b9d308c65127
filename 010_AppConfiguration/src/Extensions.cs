/*
 * Extension methods on XmlElement, XmlDocument and DateTime that let callers read attributes,
 * append elements and format times with instance-style calls. Most forward directly to XmlHelper
 * or TimeHelper; AddElement also sets an optional prefix.
 */
using System;
using System.Xml;

using App.Configuration;

namespace UtilitiesMD
{
	/// <summary>
	/// Attribute, element and date helpers in extension form, over XmlHelper and TimeHelper.
	/// </summary>
	public static class Extensions
	{
		/// <summary>
		/// With requireValue set, an attribute with an empty value counts as absent.
		/// </summary>
		public static bool XmlAttributeExists( this XmlElement element, string name, bool requireValue )
		{
			// HasAttribute is checked first, so the value is only compared when the attribute is
			// present; without requireValue, presence alone decides.
			return element.HasAttribute( name ) && ( !requireValue || element.GetAttribute( name ) != "" );
		}

		public static string XmlAttributeValue( this XmlElement element, string name )
		{
			return XmlHelper.ReadAttribute( element, name );
		}

		public static string XmlAttributeValue( this XmlElement element, string name, string def )
		{
			return XmlHelper.ReadAttribute( element, name, def );
		}

		public static string XmlAttributeText( this XmlElement element, string name )
		{
			// Same as the three-argument overload with an empty-string default.
			return XmlHelper.ReadAttribute( element, name, "" );
		}

		public static int IntegerAttribute( this XmlElement element, string name, int def )
		{
			return XmlHelper.GetIntAttribute( element, name, def );
		}

		public static XmlElement AddElement( this XmlDocument document, XmlElement parent, string name, string value, string ns, string prefix )
		{
			XmlElement element = XmlHelper.AppendElement( document, parent, name, value, ns );
			// A null or empty prefix leaves the element's prefix as AppendElement set it.
			if ( !string.IsNullOrEmpty( prefix ) )
				element.Prefix = prefix;
			return element;
		}

		/// <summary>
		/// Parameter order differs from AddElement: ns comes before value here, and both are
		/// reordered for AppendElement.
		/// </summary>
		public static XmlElement AddChildElement( this XmlDocument document, XmlElement parent, string name, string ns, string value )
		{
			return XmlHelper.AppendElement( document, parent, name, value, ns );
		}

		public static string ToTimeString( this DateTime time )
		{
			return TimeHelper.formatDateTimeExacterCanon( time );
		}
	}
}
