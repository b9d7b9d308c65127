using System;
using System.Collections;
using System.Xml;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace App
{
	/// <summary>
	/// Shows a form under the caption CreateViewerIntent passes, for checking; Done closes it.
	/// </summary>
	[Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden | ConfigChanges.Locale)]
	public class VerificationActivity : SettingsActivity
	{
		private string caption;

		[Preserve]
		public VerificationActivity()
		{
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetupLayout(ViewHelpers.GetIntentParameters(this));
			if (!string.IsNullOrEmpty(caption))
			{
				ViewHelpers.SetActivityTitle(this, caption);
			}
			FormSection section = (FormSection)Bridge.Children[0];
			ControlNode control = (ControlNode)section.Children[0];
			XmlElement buttonElement = GetConfigElement(StringDecoder.DecodeString(0x16356));
			buttonElement.SetAttribute(StringDecoder.DecodeString(0x10ADC), nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(0x7F0B0088));
			control.AddButtonElement(buttonElement, new EventHandler(OnDoneClicked));
			section.Arrange();
			section.Refresh();
		}

		protected virtual void SetupLayout(Hashtable parameters)
		{
			if (parameters != null)
			{
				caption = parameters[StringDecoder.DecodeString(121978)] as string;
			}
		}

		private void OnDoneClicked(object sender, EventArgs e)
		{
			ViewHelpers.FinishActivity(this);
		}
	}
}
