/*
 * Shows a ClockValue as text in a result-sized view. The view is updated whenever the enclosing
 * page reports a score change, and the value is written out as three attributes when saved to XML.
 */
namespace App
{
	using System;
	using Android.Views;
	using System.Xml;
	public class ResizableElement : PickerFieldBase
	{
		private ClockValue _state;
		private bool _sameContainerOnly;
		public ResizableElement(ControlNode node, XmlElement element) : base(node, element, ViewHelpers.CreateSecondaryLabel(node, AlertLevel.Severe), false)
		{
			ViewHelpers.SetViewText(MainView, "");
			ViewHelpers.SetSize(MainView, ScaleWidth(App.Layout.ResultWidth), ScaleHeight(App.Layout.ResultHeight));
			_state = new ClockValue();
			setWidgetSize(MainView);
			((PageLayout)((FormSection)node.Parent).Parent).AddListener(new ScoreChangedHandler(OnItemChanged));
			_sameContainerOnly = GetBoolAttribute(StringDecoder.DecodeString(105977), false);
		}

		public void OnItemChanged(ChoiceNugget nugget, int selection, int total)
		{
			// With the flag off, changes from every item on the page are applied; with it on, only
			// changes whose Item matches this field's are applied.
			if (!_sameContainerOnly || nugget.Item == Item) 
			{
				this._state.Shift(nugget.Index, selection, nugget.Points, total);
				ViewHelpers.SetViewText(MainView, _state.GetInputText());
				this.RealignLabel(true);
				return;
			}
		}
		
		public override string GetValue()
		{
			return ViewHelpers.GetViewText((View)(Annotation.StyledTextView)MainView);
		}
		
		public override XmlElement BuildXml(XmlDocument document)
		{
			XmlElement h = base.BuildXml(document);
			// The values come from the state left by the latest Shift or SetInputText.
			h.SetAttribute(StringDecoder.DecodeString(67932), _state.Minutes.ToString());
			h.SetAttribute(StringDecoder.DecodeString(131333), _state.Seconds.ToString());
			h.SetAttribute(StringDecoder.DecodeString(132569), _state.TotalSeconds.ToString());
			return h;
		}
		
		public override void SetValue(string value)
		{
			_state.SetInputText(value);
			ViewHelpers.SetViewText(MainView, _state.GetInputText());
			this.RealignLabel(false);
		}
	}

}
