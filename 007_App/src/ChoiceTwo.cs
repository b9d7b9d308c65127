/*
 * Option group with a step of two, coloured like the step-one group.
 */
using System.Xml;
 
namespace App
{
	public class ChoiceTwo : OptionGroup
	{
		public ChoiceTwo (ControlNode parentNode,  XmlElement element) : base (parentNode, element, 2)
		{
        }
	}
}
