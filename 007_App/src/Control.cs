using System;
using System.Xml;

using static Android.Widget.AdapterView;

using nornedex.General.Forms;
using App.Configuration;

namespace App
{
    #region [OffsetValueItem class]
    /// <summary>
    ///     field whose position is shifted by an offset read from its XML attributes
    /// </summary>
    public class OffsetValueItem : DocumentField
    {
        private int offset;
        private int total;

        /**
         * public methods
         * */

        /// <summary>
        /// constructor
        /// initialize window
        /// </summary>
        /// <param name="window"></param>
        /// <param name="xmlControl"></param>
        public OffsetValueItem(ControlNode window, XmlElement xmlControl)
            : base(window, xmlControl)
        {
            // Offset is read once, scaled by ScaleHeight, and stays fixed for this field's life; a
            // missing attribute gives 0, so the field is not shifted.
            offset = ScaleHeight(GetIntAttribute(StringDecoder.DecodeString(138010), 0));
        }

        public override void LayoutItem(int position, int extent)
        {
            // Only the position is kept; extent is ignored. Example: position 100 with offset 20
            // gives total 120.
            total = position + offset;
        }

        public override int Width
        {
            get
            {
                // Until Apply runs, total is 0, so Value reads 0 rather than the offset.
                return total;
            }
        }

        public override int Height
        {
            get
            {
                // Removes the offset again, giving back the last position passed to Apply (120 -
                // 20 = 100).
                return total - offset;
            }
        }
    }
    #endregion

    #region [ItemListPage class]
    public class ItemListPage : SearchableListElement
	{
		/**
		*  public methods
		* */

		/// <summary>
		///  	constructor
		///  	should be used to initialize control if data-source contains data already
		/// </summary>
		/// <param name="window"></param>
		/// <param name="xmlControl">XML Node containing data about the control</param>
		/// <param name="processor"></param>
        /// <param name="selectionDelegate">Delegate that'll fire up when items are selected</param>
        /// <param name="changedHandler"></param>
		public ItemListPage(
			ControlNode window, 
			XmlElement xmlControl, 
			FormXmlProcessor processor, 
			EventHandler<ItemClickEventArgs> selectionDelegate, ItemChangedHandler changedHandler)
			: base(window, xmlControl, selectionDelegate, changedHandler, null, "", false)
		{
            LoadItems(processor);
		}

        public void LoadItems(FormXmlProcessor processor)
        {
            // Clearing first means each call rebuilds the list instead of appending duplicates.
            listView.Items.Clear();
            foreach (XmlNode idx in processor.Configuration.SelectNodes(SchemaConstants.SettingText01))
            {
                ItemGroup viewModel = new ItemGroup();
                string tmp = ((XmlElement)idx).GetAttribute(StringDecoder.DecodeString(63451));
                // A present node marks the entry as collapsed and done; otherwise the expanded
                // entry's state depends on whether the node has a child.
                if (processor.HasNode(tmp))
                {
                    viewModel.AddCollapsedEntry(true);
                }
                else
                {
                    viewModel.AddExpandedEntry(processor.HasChild(tmp));
                }
                var widgetText = XmlHelper.GetAttributeText((XmlElement)idx, StringDecoder.DecodeString(73249), "", ConfiguredApplication.Instance.AppSettingValue);
                viewModel.AddText(widgetText);
                // The label is added before the error text, so their order inside the entry is
                // fixed.
                viewModel.AddText(processor.GetErrorMessage(tmp));
                listView.Items.Add(viewModel);
            }
            // The adapter is reloaded once, after every entry is added, so the view sees the
            // complete list.
            ReloadAdapter();
        }
    }
    #endregion
}
