/*
 * Text field with an email-style keyboard that checks its text against a pattern, ignoring case,
 * whenever its focus changes. It shows a resource message in a dialog on a mismatch.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml;

using Android.Text;
using Android.Views;
using Android.Widget;

using nornedex.Android.UI;
using nornedex.General.Forms;

namespace App
{
	public class PatternTextField : IdentityTextBox
	{
		public PatternTextField(ControlNode parent, XmlElement element, bool isReadOnly)
			: base(parent, element, false, false, isReadOnly, false, InputTypes.Null)
		{
			TextBox textBox = (TextBox)MainView;
			ViewHelpers.BindFocusChange(textBox, new EventHandler<View.FocusChangeEventArgs>(OnFocusChanged));
			// Replaces the InputTypes.Null passed to the base constructor.
			textBox.InputType = InputTypes.ClassText | InputTypes.TextVariationEmailAddress;
			ViewHelpers.ApplyTextBoxHint(this, textBox);
		}

		private static string ValidationPattern = StringDecoder.DecodeString(136861);

		private void OnFocusChanged(object sender, View.FocusChangeEventArgs e)
		{
			string text = ViewHelpers.GetViewText(MainView);
			// Blank text never triggers the dialog. The handler ignores e.HasFocus, so the check
			// runs when focus is gained and when it is lost.
			if (text != "")
			{
				if (!new Regex(ValidationPattern, RegexOptions.IgnoreCase).Match(text).Success)
				{
					Activity.ShowDialog(ConfiguredApplication.Instance.GetResourceString(2131427538));
				}
			}
		}
	}
}
