/*
 * A picker field that builds a setting node from its XML element through ItemParser and shows that
 * node's text in MainView. Unless the node is a FormatSetting, the constructor registers
 * ApplyLinkState as a listener, and later changes on the page feed back into the node through it.
 * Reads and writes (GetValue, SetValue, Amount, Index) go through ItemParser with the same display
 * format and the same integer attribute. An optional link label sits to the right of MainView and
 * opens a page activity using the node's template key.
 */
extern alias calc;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using nornedex.Android.UI;
using nornedex.General;
using nornedex.General.Forms;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
namespace App
{
	public class PageLinkItem : PickerFieldBase, IIndexed, IAmountHolder
	{
		private PercentageCalculatorBase node;
		private String displayFormat;
		private LinkLabel linkLabel;
		private Boolean matchContainer;
		private Boolean matchSection;
		public PageLinkItem(ControlNode parent, XmlElement xml, Boolean option) : 
				base(parent, xml, ViewHelpers.CreateSecondaryLabel(parent, AlertLevel.Severe), false)
		{
			ViewHelpers.SetViewText(MainView, "");
			ViewHelpers.ResetView((Annotation.StyledTextView) MainView);
			ViewHelpers.SetSize(MainView, ScaleWidth(App.Layout.FieldWidth), ScaleHeight(App.Layout.FieldHeight));
			IValueSource dialogHost = Activity as IValueSource;
			IResultDocument settings = Activity as IResultDocument;
			IConditionSource validationProvider = Activity as IConditionSource;
			ConditionEvaluator validator = validationProvider != null ? validationProvider.Evaluator : null;
			// The format string is expanded by the result document only when it contains a marker
			// and the activity implements IResultDocument.
			displayFormat = ReadAttribute(StringDecoder.DecodeString(137325), "");
			if (!String.IsNullOrEmpty(displayFormat))
			{
				if (displayFormat.IndexOf(StringDecoder.DecodeString(96932)) != -1 && settings != null)
				{
					displayFormat = settings.FormatText(displayFormat);
				}
			}
			// The node depends on this field's position among its siblings and on the root level,
			// so moving the XML element changes what is created.
			node = ItemParser.CreateItem(settings, xmlElement, dialogHost, CountPreviousSiblings(), Root.Level, validator, option);
			setWidgetSize(MainView);
			ViewHelpers.ClearViewLayout(MainView);
			PageLayout pageLayout = (PageLayout) ((FormSection) parent.Parent).Parent;
			// ScoreSetting nodes listen on the activity root with the true flag, and all other
			// nodes listen on the page layout three levels up, so their updates reach this field.
			if (!(node is FormatSetting))
			{
				if (node is ScoreSetting)
				{
					Activity.Root.AddListener(new ScoreSelector(ApplyLinkState), true, node, this);
				}
				else
				{
					pageLayout.AddListener(new ScoreSelector(ApplyLinkState), false, node, this);
				}
			}
			// MainView is halved here and shares a row with the prefix and the link, weighted 40,
			// 45 and 15.
			if (GetBoolAttribute(StringDecoder.DecodeString(168974), false))
			{
				// Create label
				ViewHelpers.SetSize(MainView, ScaleWidth(App.Layout.FieldWidth) / 2, ScaleHeight(App.Layout.FieldHeight));
				String caption = ReadAttribute(StringDecoder.DecodeString(169011), StringDecoder.DecodeString(90041));
				linkLabel = ViewHelpers.CreateLinkLabel(caption, OnLinkClicked, View, this);
				LinearLayout row = CreateHorizontalStack(new View[]{PrefixView, MainView, linkLabel}, new []{40f, 45f, 15f});
				((TextView) linkLabel).Gravity = GravityFlags.Right;
			}
			if (node is calc::App.ListSetting) // 003's ListSetting builds both
			{
				// For other node types both flags stay false, so ApplyLinkState accepts every
				// source.
				matchContainer = GetBoolAttribute(StringDecoder.DecodeString(105977), false);
				matchSection = GetBoolAttribute(StringDecoder.DecodeString(106006), false);
			}
		}
		
		
		public ConfigurableNode ApplyLinkState(TabNode source, Int32 row)
		{
			Boolean updated = false;
			String previousText = null;
			// A null source resets the node's range with index and row both -1.
			if (source == null)
			{
				previousText = ItemParser.GetTextValue(node, GetIntAttribute(StringDecoder.DecodeString(168953), 1), displayFormat);
				ItemParser.ApplyRange(node, false, false, -1, -1);
				updated = true;
			}
			else if ((!matchContainer && !matchSection) || ((matchContainer && source.Item == Item) || (matchSection && source.Root == Root)))
			{
				// With matchContainer true and matchSection false, a source whose Item differs is
				// ignored, updated stays false and the view is left as it is.
				previousText = ItemParser.GetTextValue(node, GetIntAttribute(StringDecoder.DecodeString(168953), 1), displayFormat);
				Boolean isList = source is ListSetting;
				// Non-indexed sources pass -1.
				int index = source is IIndexed indexed ? indexed.Index : -1;
				ItemParser.ApplyRange(node, isList, source is IIndexed, index, row);
				updated = true;
			}
			if (updated)
			{
				String text = ItemParser.GetTextValue(node, GetIntAttribute(StringDecoder.DecodeString(168953), 1), displayFormat);
				// String inequality compares values, so the view is rewritten and the label
				// realigned only when the text actually changed.
				if (text != previousText)
				{
					ViewHelpers.SetViewText(MainView, text);
					RealignLabel(true);
				}
			}
			// The template is added on every call, even when nothing was updated.
			Activity.Root.AddTemplate(this);
			return null;
		}
		
		public void OnLinkClicked(Object sender, EventArgs e)
		{
			// This casts the node to FormatSetting, so it assumes a link node.
			Application.StartPageActivity(Activity, ((FormatSetting) node).GetTemplateKey(), nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(2131427552), true, this, false);
		}

		/// <summary>
		/// Selecting casts the node to FormatSetting and then shows the node's own text, not the
		/// formatted display text.
		/// </summary>
		public void SelectIndex(int index)
		{
			((FormatSetting) node).SetValue((String) null, index);
			ViewHelpers.SetViewText(MainView, node.GetInputText());
		}

		/// <summary>
		/// Exposes the node's integer value through IIndexed, so other fields' ApplyLinkState calls
		/// can pass it into ApplyRange.
		/// </summary>
		public Int32 Index
		{
			get
			{
				return ItemParser.GetIntValue(node);
			}
		} // Index
		
		public Decimal Amount
		{
			get
			{
				return ItemParser.GetDecimalValue(node, displayFormat);
			}
		} // Amount
		
		public override String GetValue()
		{
			// The integer attribute defaults to 1 when absent, the same as in ApplyLinkState and
			// SetValue.
			return ItemParser.GetItemValue(node, displayFormat, GetIntAttribute(StringDecoder.DecodeString(168953), 1));
		} // GetValue
		
		public override void SetValue(String value)
		{
			ItemParser.SetItemValue(node, value, displayFormat, GetIntAttribute(StringDecoder.DecodeString(168953), 1));
			// The view shows the value read back from the node, not the raw input.
			ViewHelpers.SetViewText(MainView, GetValue());
		} // SetValue
		
		public override void LayoutItem(Int32 top, Int32 width)
		{
			((HostView) MainView).SetMeasuredSize(-1, -1);
			arrangeCaptionedWidget(top, PrefixView, MainView, width, false, true);
			RealignLabel(false);
			if (linkLabel != null)
			{
				// The link label takes the width left of the margin after MainView and is placed
				// flush with the right edge.
				ViewHelpers.SetMinimumWidth(linkLabel, width - MainView.Right - App.Layout.Margin);
				ViewHelpers.SetPosition((View) linkLabel, width - ((View) linkLabel).Width, top);
			}
		} // LayoutItem

		public String PageTitle
		{
			get
			{
				// Only FormatSetting nodes have a title; all others give null.
				if (node is FormatSetting)
				{
					return ((FormatSetting) node).GetTemplateKey();
				}
				return null;
			}
		} // PageTitle

		internal Collection<String> GetChildKeys()
		{
			// A null node yields null rather than an empty collection.
			if (node != null)
			{
				return node.GetOptions();
			}
			return null;
		}
	}
}
