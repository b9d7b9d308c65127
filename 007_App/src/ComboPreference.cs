/*
 * Wraps a ComboBoxEx as a preference field. Values are pushed into the combo through SetResult and
 * read back as its string result. BuildXml serializes that result together with the selected
 * index. Amount uses the index, or else looks the text up in the configured store and parses it as
 * a number. Layout sizes the combo to its largest option once, unless the element supplies its own
 * value for that attribute, and can stretch it across the full width.
 */
using Android.Content;
using System;
using System.Xml;

using nornedex.General.Forms;
using App.Configuration;


namespace App
{
	public class ComboPreference : PickerFieldBase, IComboHost, IIndexed, IAmountHolder
    {
		/// <summary>
		/// Set on the first LayoutItem call, so the fit-to-largest sizing runs at most once.
		/// </summary>
		private bool m_SizeInit;

        #region constructors and initializers

        public ComboPreference(ControlNode owner, XmlElement element) : base(owner, element, ViewHelpers.CreateComboBoxFromContext((Context)owner.OwnerForm.Host), false)
		{
			setWidgetSize(MainView);
			ComboBox.InitGeneral(this, GetIntAttribute(StringDecoder.DecodeString(96558), -1));
		}

		#endregion

		#region IHasScore Members

		public int Index
		{
			get
			{
				return GetComboBox().Score;
			}
		}

		public ComboBoxEx GetComboBox()
		{
			return ComboBox;
		}

		#endregion

        protected ComboBoxEx ComboBox
        {
            get
            {
                return (ComboBoxEx)MainView;
            }
        }

		#region Overloaded Methods

        /// <summary>
        /// Populates ComboBox with Data
        /// </summary>
        /// <param name="sValue"></param>
		public override void SetValue(string sValue)
		{
			// The flag passed with the value is true only when the attribute, read with its
			// default, equals one specific decoded constant.
			ComboBox.SetResult(sValue, ReadAttribute(StringDecoder.DecodeString(92910), StringDecoder.DecodeString(67916)) == StringDecoder.DecodeString(2359));
        }


		public override void SetValue(XmlElement element)
        {
            // Along with the text value, passes the element's index attribute, or -1 when that
            // attribute is absent.
            ComboBox.SetResult(element.GetAttribute(StringDecoder.DecodeString(3100)), ReadAttribute(StringDecoder.DecodeString(92910), StringDecoder.DecodeString(67916)) == StringDecoder.DecodeString(2359), XmlHelper.GetIntAttribute(element, StringDecoder.DecodeString(67932), -1));
        }

        /// <summary>
        /// Gets combo box value
        /// </summary>
        /// <returns></returns>
		public override string GetValue()
		{
			return ComboBox.GetStringResult();
		}

		/// <summary>
		/// Attach resulting text to element passed and returns
		/// </summary>
		/// <param name="oDoc"></param>
		/// <returns></returns>
		public override XmlElement BuildXml(XmlDocument oDoc)
		{
			XmlElement oResult = base.BuildXml(oDoc);
			// An index of -1 means no selection, so the index attribute is written only when an
			// option is actually selected.
			if (this.Index != -1)
			{
				oResult.SetAttribute(StringDecoder.DecodeString(67932), this.Index.ToString());
			}

			if (oResult.GetAttribute(StringDecoder.DecodeString(3100), "").StartsWith(StringDecoder.DecodeString(69831)))
			{
				oResult.SetAttribute(StringDecoder.DecodeString(96518), StringDecoder.DecodeString(2359));
			}

			return oResult;
		}

		private void InitSizeToLargest()
		{
			ComboBoxEx.FitToLargest(ComboBox, this);
		}

		public override void LayoutItem(int top, int width)
		{
			bool fixedSize = GetBoolAttribute(StringDecoder.DecodeString(96537), false);

            if (!m_SizeInit)
			{
				// Fit-to-largest sizing is skipped when the element carries an explicit value for
				// this layout attribute.
				if (GetIntAttribute(App.Layout.PrimaryTexts[6], -1) == -1)
				{
					InitSizeToLargest();
				}
				m_SizeInit = true;
			}

			if (fixedSize)
			{
				// Fills the width minus a margin on each side while keeping the current height;
				// for example, width 300 with margin 8 gives 284.
				ViewHelpers.SetSize(MainView, width - 2 * App.Layout.Margin, MainView.Height);
			}

			arrangeCaptionedWidget(top, PrefixView, MainView, width, fixedSize);
		}

		public void Reset()
		{
            PopulateOptions(this);
        }

        public override void OnBindComplete()
        {
	        if (ComboBox != null) 
                ComboBox.FreeResources();
	        base.OnBindComplete();
        }

		#endregion

        #region IHasLookupList Members

        public decimal Amount
		{
			get
			{
				// With index 2 this returns 2. With no index, a stored text of "12.5" for the
				// value returns 12.5, and unparsable or empty text returns -1.
				if (Index != -1)
				{
					return new decimal(Index);
				}

				string v = GetValue();
				if (!String.IsNullOrEmpty(v))
				{
					string lookup = ConfiguredApplication.Instance.Store.GetValueText(v);
					decimal n;
					if (ViewHelpers.TryParseDecimal(lookup, out n, null))
					{
						return n;
					}
				}

				return decimal.MinusOne;
			}
		}

		#endregion
    }
}
