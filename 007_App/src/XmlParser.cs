using System;
using System.Reflection;
using System.Xml;
using nornedex.General.Forms;

namespace App
{
	/// <summary>
	/// Reads what the configuration XML names: a query's statement, a serialized endpoint and a
	/// handler to run. Written from its callers (GalleryView, ConfiguredApplication.Endpoint,
	/// FormXmlProcessor.InvokeAction).
	/// </summary>
	public static class XmlParser
	{
		/// <summary>
		/// The statement of a query element, its text; its parameters are child elements that
		/// carry only attributes.
		/// </summary>
		public static string GetSql(XmlElement queryElement)
		{
			return queryElement.InnerText.Trim();
		}

		/// <summary>
		/// An endpoint kept as the XML text of its element.
		/// </summary>
		public static object Parse(string text)
		{
			XmlDocument document = new XmlDocument();
			document.XmlResolver = null;
			document.LoadXml(text);
			return new XmlProfile(document.DocumentElement);
		}

		/// <summary>
		/// Runs the static method named by the action on the class named by the handler, with the
		/// given arguments. A class or method that is not found runs nothing.
		/// </summary>
		public static void InvokeHandler(string actionName, string handlerName, object[] arguments)
		{
			Type handler = typeof(XmlParser).Assembly.GetType(handlerName) ?? Type.GetType(handlerName);
			if (handler != null)
			{
				MethodInfo method = handler.GetMethod(actionName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
				if (method != null)
				{
					method.Invoke(null, arguments);
				}
			}
		}
	}
}
