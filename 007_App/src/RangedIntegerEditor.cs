using System;
using System.Xml;
using nornedex.Android.UI;

namespace App
{
public class RangedIntegerEditor : PickerFieldBase, IAmountHolder, IIndexed
{
	int previousValue=-1;
	public RangedIntegerEditor(ControlNode form, XmlElement element)
		: base(form, element, ViewHelpers.CreateLabeledEditor(form.OwnerForm.Context, false), true)
	{
		TextBox edit = (TextBox) base.MainView;

		if (GetBoolAttribute("ShowDatePicker", false))
		{
			ViewHelpers.AttachEventHandler(PrefixView, nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(2131427435), new EventHandler(OnSearchClicked));
		}
		ViewHelpers.ApplyTextBoxHint(this,edit);
		ViewHelpers.BindFocusChange(edit, new EventHandler<Android.Views.View.FocusChangeEventArgs>(OnFocusChanged));
		ViewHelpers.BindTextChanged(edit, new EventHandler<Android.Text.TextChangedEventArgs>(OnTextChanged));
	}

	public override void SetValue(string value)
	{
		ViewHelpers.SetViewText(base.MainView, value);
		// The value set from outside becomes the baseline for the next change notice.
		previousValue = Index;
	}

	public override string GetValue()
	{
		return ViewHelpers.GetViewText(base.MainView);
	}

	public int GetIntValue()
	{
		string value = ViewHelpers.GetViewText(MainView);
		if (!String.IsNullOrEmpty(value)) {
			return int.Parse(value);
		}
		// -1 stands for an empty field, so an entered -1 cannot be told apart from no value.
		return -1;
	}
		
	private void OnTextChanged(Object sender, EventArgs e)
	{
		// Every edit runs the same range check as leaving the field.
		OnFocusChanged(sender, null);
	}

	private void OnFocusChanged(Object sender, Android.Views.View.FocusChangeEventArgs e)
	{
		String value = ViewHelpers.GetViewText(MainView);
		String error=null;
		if (value!="") {
			bool reset=false;
			string maxValue = Int32.MaxValue.ToString();
			// More digits than Int32.MaxValue (10) means the value cannot fit, so the text is
			// cleared instead of parsed.
			if (value.Length>maxValue.Length) {
				error="The entered number must be lower or equal to "+maxValue+".";
				reset=true;
			} else if (value.Length==maxValue.Length) {
				// Same-length digit strings are compared as text against Int32.MaxValue, so
				// "2147483648" is rejected while "2147483647" passes and reaches Convert.ToInt32.
				if (StringComparer.Create(System.Globalization.CultureInfo.CurrentCulture,false).Compare(value,maxValue)>0) {
					error="The entered number must be lower or equal to "+maxValue+".";
					reset=true;
				}
			}
			if (!reset) {
				int val=Convert.ToInt32(value);
				int ceiling=GetIntAttribute("Ceiling",-1);
				// -1 means no limit is configured, so a limit of exactly -1 cannot be set.
				if (ceiling!=-1) {
					if (val>ceiling) {
						error="The entered number must be lower or equal to "+ceiling.ToString()+".";
					}
				}
				int floor=GetIntAttribute("Floor",-1);
				if (floor!=-1) {
					if (val<floor) {
						// Ceiling and floor messages are joined, so one value can report both.
						if(String.IsNullOrEmpty(error)) 
							error="";
						error += "The entered number must be higher or equal to "+floor.ToString()+".";
					}
				}
			} else {
				ViewHelpers.SetViewText(base.MainView, "");
			}
		}
		if (!String.IsNullOrEmpty(error)) {
			Activity.ShowError(error);
		} else {
			// The old value goes out with the change notice, and only then is the current one
			// stored; an error skips both.
			OwnerForm.NotifyChanged(this,previousValue);
			previousValue=GetIntValue();
		}
	}
		
	public void Bind(XmlNode element,String attributeName,EventHandler eventhandler)
	{
		if (element!=null) addMenuItems(element,attributeName,base.MainView,eventhandler,null);
	}

	public int Index
	{
		get
		{
			return GetIntValue();
		}
	}

	public decimal Amount
	{
		get
		{
			return new decimal(Index);
		}
	}
}
}
