using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Xml;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace App
{
	/// <summary>
	/// Creates (request 5) or edits (request 37) the record linked to a combo box: a name field,
	/// plus address, contact and description fields when the caller asks for them. Done hands back
	/// Stage2 with { name, the extra fields as XML under the data name }, which ApplyLookupSelection
	/// and ApplyLinkedValue read.
	/// </summary>
	[Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden | ConfigChanges.Locale)]
	public class AdvancedSettingsActivity : SettingsActivity
	{
		private string prompt;
		private string dataName;
		private bool showAddress;
		private bool showContact;
		private bool showDescription;
		private IdentityTextBox nameField;
		private Collection<IdentityTextBox> extraFields = new Collection<IdentityTextBox>();

		[Preserve]
		public AdvancedSettingsActivity()
		{
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetupLayout(ViewHelpers.GetIntentParameters(this));
			BuildLayout();
		}

		protected virtual void SetupLayout(Hashtable parameters)
		{
			if (parameters != null)
			{
				prompt = parameters[StringDecoder.DecodeString(121782)] as string;
				dataName = parameters[StringDecoder.DecodeString(116914)] as string;
				showAddress = (bool)parameters[StringDecoder.DecodeString(121884)];
				showContact = (bool)parameters[StringDecoder.DecodeString(121907)];
				showDescription = (bool)parameters[StringDecoder.DecodeString(121930)];
			}
		}

		private void BuildLayout()
		{
			FormSection section = (FormSection)Bridge.Children[0];
			ControlNode control = (ControlNode)section.Children[0];
			nameField = AddField(control, prompt);
			if (showAddress)
			{
				extraFields.Add(AddField(control, nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(Resource.String.lblAddress)));
			}
			if (showContact)
			{
				extraFields.Add(AddField(control, nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(Resource.String.lblContact)));
			}
			if (showDescription)
			{
				extraFields.Add(AddField(control, nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(Resource.String.lblDescription)));
			}
			XmlElement buttonElement = GetConfigElement(StringDecoder.DecodeString(0x16356));
			buttonElement.SetAttribute(StringDecoder.DecodeString(0x10ADC), nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(0x7F0B0088));
			control.AddButtonElement(buttonElement, new EventHandler(OnDoneClicked));
			section.Arrange();
			section.Refresh();
		}

		private IdentityTextBox AddField(ControlNode control, string caption)
		{
			XmlElement element = GetConfigElement(StringDecoder.DecodeString(0x1DC0C));
			element.SetAttribute(StringDecoder.DecodeString(0x10ADC), caption);
			return control.AddTextField(element);
		}

		/// <summary>
		/// An empty name keeps the screen open.
		/// </summary>
		private void OnDoneClicked(object sender, EventArgs e)
		{
			string name = nameField.GetValue();
			if (string.IsNullOrEmpty(name))
			{
				nameField.TakeFocus();
				return;
			}
			string other = "";
			if (extraFields.Count > 0)
			{
				XmlDocument document = new XmlDocument();
				XmlElement root = document.CreateElement(dataName);
				foreach (IdentityTextBox field in extraFields)
				{
					root.AppendChild(field.BuildXml(document));
				}
				other = root.OuterXml;
			}
			Preferences.Kind = ScoringStage.Stage2;
			Preferences.Value = new string[] { name, other };
			ViewHelpers.FinishActivity(this);
		}
	}
}
