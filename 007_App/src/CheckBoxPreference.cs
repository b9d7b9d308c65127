/*
 * Presents a preference as a checkbox that reports its state as one of two decoded string
 * constants and tells the enclosing page layout whenever the user toggles it.
 */
using Android.Widget;
using System.Xml;

namespace App
{
	public class CheckBoxPreference : PickerFieldBase
	{
		public CheckBoxPreference(ControlNode owner, XmlElement element) : base(owner, element, ViewHelpers.CreateCheckBox(owner.OwnerForm.Host), true)
		{
            CheckBox eb = (CheckBox)MainView;
            ViewHelpers.SetSize(eb, ScaleWidth(App.Layout.InputFieldWidth), ScaleHeight(App.Layout.InputFieldHeight));
            eb.Text = "";

            ViewHelpers.BindCheckedChange(eb, eb_CheckedChange);
        }

        private void eb_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            ((PageLayout)((FormSection)parent.Parent).Parent).NotifyChanged(this, 0);
        }


        public override string GetValue()
		{
			if (((CheckBox)MainView).Checked)
			{
				return StringDecoder.DecodeString(119913);
			}
			return StringDecoder.DecodeString(119920);
		}

		public override void SetValue(string s)
		{
			((CheckBox)MainView).Checked = (s == StringDecoder.DecodeString(119913));
        }

    }
}
