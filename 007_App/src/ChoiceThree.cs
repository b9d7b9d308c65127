/*
 * Option group with a step of three, coloured orange when answered.
 */
using System.Xml;
 
namespace App
{
	public class ChoiceThree : OptionGroup
	{
		public ChoiceThree (ControlNode parentNode,  XmlElement element) : base (parentNode, element, 3)
		{
        }
	}
}
