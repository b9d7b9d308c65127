/*
 * An abstract TabNode that only passes its parent and XML element to the base constructor.
 */
using System.Xml;

namespace App
{
	public abstract class DocumentField : TabNode
	{
        #region constructor-destructor

        public DocumentField(ControlNode parent, System.Xml.XmlElement element) : base(parent, element)
		{
		}
        #endregion constructor-destructor


    }
}
