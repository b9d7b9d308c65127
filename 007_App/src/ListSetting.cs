/*
 * Shows a value held by a MinuteDifferenceValue as formatted text, and registers that object with
 * the activity root so that selections call back OnSelectionChanged. Index, Amount and the
 * displayed text all come from the object's minute count, while GetValue and SetValue pass its raw
 * input text.
 */
using System;
using System.Xml;

using App;

using nornedex.Android.UI;
using nornedex.General.Forms;
using Android.Graphics;
using Storage;
namespace App
{
	public class ListSetting : PickerFieldBase, IIndexed, IAmountHolder
	{
		private MinuteDifferenceValue selectionDialog;

		private int lastIndex = -1;

		public ListSetting(ControlNode parent, XmlElement element)
			: base(parent, element, ViewHelpers.CreateSecondaryLabel(parent, AlertLevel.Severe), false)
		{
			ViewHelpers.SetSize(this.MainView, this.ScaleWidth(App.Layout.ItemWidth), this.ScaleHeight(App.Layout.ItemHeight));
			// The activity must implement IValueSource, because dialogHost is dereferenced below
			// without a null check.
			IValueSource dialogHost = this.Activity as IValueSource;
			IResultDocument settingsProvider = this.Activity as IResultDocument;
			this.selectionDialog = new MinuteDifferenceValue(settingsProvider, dialogHost.Int, this.ReadAttribute(StringDecoder.DecodeString(134843), ""), this.ReadAttribute(StringDecoder.DecodeString(134882), ""), this.CountPreviousSiblings(), Root.Level);
			this.setWidgetSize(this.MainView);
			ViewHelpers.ClearViewLayout(this.MainView);
			this.Activity.Root.AddSourcedChoice(new ScoreSelector(this.OnSelectionChanged), this.selectionDialog, this);
		}

		public int Index
		{
			get
			{
				return this.selectionDialog.GetMinutes();
			}
		}

		public int ColumnCount
		{
			get
			{
				return this.GetIntAttribute(StringDecoder.DecodeString(134812), 1);
			}
		}

		public override void SetValue(string value)
		{
			selectionDialog.SetInputText(value);
			// Records the loaded index without notifying the form, so the next change reports this
			// value as the previous one.
			this.lastIndex = this.selectionDialog.GetMinutes();
			this.RefreshText();
		}

		private void RefreshText()
		{
			ViewHelpers.SetViewText(this.MainView, DateFormatter.Format(this.selectionDialog.GetMinutes()));
			this.RealignLabel(true);
		}

		public FormSection OnSelectionChanged(TabNode sender, int index)
		{
			this.selectionDialog.Calculate();
			this.RefreshText();
			SpinnerField spinnerField = sender as SpinnerField;
			// Only a SpinnerField sender notifies the form, passing the index from before this
			// change and then storing the new one.
			if (spinnerField != null)
			{
				this.OwnerForm.NotifyChanged(this, this.lastIndex);
				this.lastIndex = this.Index;
			}
			return null;
		}

		public override string GetValue()
		{
			return selectionDialog.GetInputText();
		}

		public override void LayoutItem(int top, int width)
		{
			bool alignRight = this.GetBoolAttribute(StringDecoder.DecodeString(96537), false);
			this.arrangeCaptionedWidget(top, this.PrefixView, this.MainView, width, alignRight);
		}

		public decimal Amount
		{
			get
			{
				// Comes from the minute count, not from the input text.
				return DateFormatter.ToDecimal(this.Index);
			}
		}
	}
}
