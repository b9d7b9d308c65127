/*
 * Form field built on a TimePickerView whose text is the field's value. Each time change notifies
 * the owning form, and the clock is stopped once binding completes. Index converts the text
 * through DateFormatter, and CreateReport flags non-empty text whose length is not five.
 */
using System;
using System.Xml;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

using nornedex.Android.UI;
using nornedex.General.Forms;
using Storage;

namespace App
{
	public class SpinnerField : PickerFieldBase, IReportSource, IIndexed
	{
		private bool mIsReadOnly = false;

		public SpinnerField(ControlNode parent,
							XmlElement element)
			: this(parent, element, false) { }

		public SpinnerField(ControlNode parent,
							XmlElement element,
							bool isReadOnly)
			: base(parent, 
					element, 
					ViewHelpers.CreateContextMenu(parent),
					true)
		{
			mIsReadOnly = isReadOnly;

			TimePickerView picker = (TimePickerView)MainView;
			picker.Initialize(this);
			setWidgetSize(MainView);
			picker.TimeChanged += new EventHandler(OnTimeChanged);
		}

		public bool IsReadOnly
		{
			get
			{
				return mIsReadOnly;
			}
			set
			{
				mIsReadOnly = value;
			}
		}

		private void OnTimeChanged(object sender, EventArgs e)
		{
			OwnerForm.NotifyChanged(this, -1);
		}

		public int Index
		{
			get
			{
				// Null or empty text gives -1 without calling DateFormatter.
				string value = GetValue();
				if (!string.IsNullOrEmpty(value))
				{
					return DateFormatter.ToIndex(value);
				}
				return -1;
			}
		}

		public int DefaultIndex
		{
			get
			{
				// The attribute defaults to 1, and an explicit -1 is also mapped to 1, so this
				// never returns -1. Other values, including 0, pass through unchanged.
				int id = GetIntAttribute(StringDecoder.DecodeString(134812), 1);
				if (id == -1)
				{
					id = 1;
				}
				return id;
			}
		}

		public override void SetValue(string value)
		{
			((TimePickerView)MainView).SelectedTime = value;
		}

		public override string GetValue()
		{
			return ViewHelpers.GetViewText(MainView);
		}

		public override void LayoutItem(int left, int width)
		{
			bool wrap = GetBoolAttribute(StringDecoder.DecodeString(96537), false);
			arrangeCaptionedWidget(left, PrefixView, MainView, width, wrap);
		}

		public override void OnBindComplete()
		{
			((TimePickerView)MainView).StopClock();
			base.OnBindComplete();
		}

		TextPair IReportSource.CreateReport()
		{
			TextPair report = null;
			string text = ViewHelpers.GetViewText(MainView);

			// Empty text and five-character text return null. Any other length, for example four
			// characters, returns a report whose Name is a resource string.
			if (!string.IsNullOrEmpty(text))
			{
				if (text.Length != 5)
				{
					report = new TextPair();
					report.Name = ConfiguredApplication.Instance.GetResourceString(2131427555);
				}
			}
			return report;
		}
	}
}
