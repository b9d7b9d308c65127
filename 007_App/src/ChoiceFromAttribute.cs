/*
 * Option group whose step is the integer in the "tag" attribute; a non-numeric value throws during
 * construction.
 */
using System.Xml;

namespace App
{
	public class ChoiceFromAttribute : OptionGroup
	{
		public ChoiceFromAttribute (ControlNode parentNode,  XmlElement element) : base (parentNode, element, int.Parse(element.GetAttribute("tag")))
		{
        }
	}
}
