/*
 * Declares a contract that processes an XML node with a flag, text and object, and that resets.
 */
using App.Files;
using System;
using System.Xml;

namespace App.Files
{
	public interface IXmlNodeProcessor
	{
		void Process(XmlNode node, bool flag, String text, Object web);
		void Reset();
	}
}
