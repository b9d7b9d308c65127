/*
 * Adapts attribute-writer calls to a FormElement. WriteValue turns a source into a string and
 * hands it to ProcessValueChange. Refresh makes the element perform all its data transfers. One
 * element name with a non-empty source attribute is instead fed row by row as colour data.
 */
using System;
using nornedex.General.Utilities;
using System.Xml;
using nornedex.General.Forms;


namespace App
{
    public class XmlBindingAdapter : IAttributeWriter
    {
        private FormElement formElement;

        public XmlBindingAdapter(FormElement element) {
	 formElement = element;
 }

        [Obsolete("Change this to call GetStringResultForNamedNugget - it's not obsolete though, just needs rationalising")]
        public void WriteValue(XmlNode node, bool valueOnly, string name, object source) {
	 // Throws InvalidCastException if the node is not an XmlElement.
	 XmlElement element = (XmlElement)node;
	 string elementName = node.Name;

	 string value = "";
	 XmlElement sourceElement = source as XmlElement;
	 if (sourceElement != null) {
		 value = sourceElement.GetAttribute(StringDecoder.DecodeString(3100));
		 if ( !string.IsNullOrEmpty(value)) {
			 if (elementName == StringDecoder.DecodeString(404)) {
				 int columnCount = OptionGroupControl.CountColumns(element);
				 XmlElement rowSource = source as XmlElement;
				 int rowCount = OptionGroupControl.CountRows(rowSource);
				 string[] headerValues = OptionGroupControl.GetColumnHeaders(element);
				 formElement.FixInitialColour(headerValues, columnCount);
				 // Calls FixInitialColour once, then one add per row for indices 0 to rowCount-1,
				 // then FinaliseColourChange. It returns without calling ProcessValueChange.
				 for (int i = 0; i < rowCount; i++) {
					 string[] rowValues = OptionGroupControl.ReadRowValues(element, rowSource, i);
					 formElement.AddColourToPreivousr(rowValues, columnCount, i);
				 }
				 formElement.FinaliseColourChange();
				 return;
			 }
		 }
	 } else if ((source != null)) {
		 value = source.ToString();
	 }

	 if ((!string.IsNullOrEmpty(value))) {
		 if (elementName == StringDecoder.DecodeString(62) || elementName == StringDecoder.DecodeString(73)) {
			 // For these names the value is an integer page id and is replaced by the page's name.
			 // Convert.ToInt32 throws FormatException on non-numeric text.
			 value = ConfiguredApplication.Instance.Store.GetPageNameById(Convert.ToInt32(value));
		 } else if (elementName == StringDecoder.DecodeString(231)) {
			 value = Misc.WrapInQuotes(Misc.AttributeToXmlString(value));
		 }
	 }

	 // When valueOnly is false, the element's attribute and a separator string are put in front of
	 // the value.
	 if ( !valueOnly) {
		 value = element.GetAttribute(StringDecoder.DecodeString(68316)) + StringDecoder.DecodeString(8908) + value;
	 }

	 formElement.ProcessValueChange(value);
 }

        // Each value is handed to the element as it comes, so nothing stands between repeated values.
        public void AddSeparator() {
 }

        public void Refresh() {
	 formElement.PerformAllDataTransfers();
 }


    }
}
