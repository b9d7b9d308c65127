/*
 * Option group with a step of one, the smallest fixed step.
 */
using System.Xml;

namespace App
{
	public class ChoiceOne : OptionGroup
	{
		public ChoiceOne (ControlNode parentNode, XmlElement element) : base (parentNode, element, 1)
		{
        }
	}						 
}
