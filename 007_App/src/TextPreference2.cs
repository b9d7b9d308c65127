/*
 * Shows a secondary label whose text is set directly from the value. For an empty value, the text
 * is resolved from a template attribute instead, through the field's Template or, inside a
 * work-order activity, through that work order's cached item.
 */
using System.Xml;

using nornedex.General.Forms;
using Storage;


namespace App
{
	public class TextPreference2 : PickerFieldBase
	{
        public TextPreference2(ControlNode owner, XmlElement element) : base(owner, element, ViewHelpers.CreateSecondaryLabel(owner, AlertLevel.Severe), true)
		{
		}

		public override void SetValue(string s)
		{
			// If the value is empty and no template exists or nothing resolves, the label keeps
			// its previous text.
			if (string.IsNullOrEmpty(s))
			{
				string template = ReadAttribute(StringDecoder.DecodeString(165866), "");
				if (template != "")
				{
					string text = null;
					if (Template != null)
					{
						text = Template.ResolveTemplate(template);
					}
					else if (Activity is WorkOrderActivity2)
					{
						WorkOrderActivity2 workOrder = (WorkOrderActivity2)Activity;
						CacheItem item = ConfiguredApplication.Instance.Store.GetCacheItem(workOrder.WorkOrderId);
						text = new ListItemRecord() { SourceId = item.SourceId, SecondaryId = item.SecondaryId }.ResolveTemplate(template);
					}

					if (text != null)
					{
						ViewHelpers.SetViewText(MainView, ViewHelpers.ConvertLineBreaks(text));
						return;
					}
				}
			}
			else
			{
				ViewHelpers.SetViewText(MainView, s);
			}
		}

		public override string GetValue()
		{
			return ViewHelpers.GetViewText(MainView);
		}

		public override void LayoutItem(int top, int width)
		{
			((HostView)MainView).SetMeasuredSize(-1, -1);
			arrangeCaptionedWidget(top, PrefixView, MainView, width, false);
			((HostView)MainView).SetWidth(width - MainView.Left);
			arrangeCaptionedWidget(top, PrefixView, MainView, width, false);
		}
    }
}
