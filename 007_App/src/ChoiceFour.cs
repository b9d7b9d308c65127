/*
 * Option group that offers a fixed step of four.
 */
using System.Xml;
 
namespace App
{
	public class ChoiceFour : OptionGroup
	{
		public ChoiceFour (ControlNode parentNode,  XmlElement element) : base (parentNode, element, 4)
		{
        }
	}
}
