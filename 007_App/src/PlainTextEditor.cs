/*
 * Provides a plain text form field on a labeled editor created from the owner form's context,
 * reading and writing its text through ViewHelpers.
 */
using System.Xml;

namespace App
{
	public class PlainTextEditor : PickerFieldBase
	{
		public PlainTextEditor(ControlNode node, XmlElement element) : base (node, element, ViewHelpers.CreateLabeledEditor(node.OwnerForm.Context, false), true)
		{
			var textBox = (nornedex.Android.UI.TextBox)MainView;
		}

		public override void SetValue(string value)
		{
			ViewHelpers.SetViewText(MainView, value);
		}

		public override string GetValue()
		{
			return ViewHelpers.GetViewText((nornedex.Android.UI.TextBox)MainView);
		}
	}
}
