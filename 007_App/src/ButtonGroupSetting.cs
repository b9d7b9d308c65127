/*
 * Builds one button per XML node that an attribute-held path selects, and keeps each node's key in
 * itemKeys. Both SetValue overloads rebuild every button; only the XmlElement one attaches stored
 * child elements, and BuildXml serializes the items with those keys.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;
using nornedex.Android.UI;

namespace App
{
    public class ButtonGroupSetting : ButtonPanel, IReportSource
    {
        /// <summary>
        /// Parallel to Items: entry i is the key of button i, so both are appended together.
        /// </summary>
        private Collection<string> itemKeys;

        public ButtonGroupSetting(ControlNode parent, System.Xml.XmlElement element)
            : base(parent, element)
        {
        }

        public override void SetValue(string value)
        {
            // The string is ignored, and the buttons are rebuilt with no stored elements.
            LoadItems(null);
        }

        public override void SetValue(XmlElement value)
        {
            LoadItems(value);
        }

        private void LoadItems(XmlElement value)
        {
            // Clears old buttons first; if the query returns null, no buttons are made and no
            // stack is laid out.
            this.RemoveAllItems();
            this.itemKeys = new Collection<string>();
            string xpath = this.ReadAttribute(StringDecoder.DecodeString(105747), "");
            System.Xml.XmlNodeList xmlNodeList = ((XmlDocumentActivity)this.Activity).HandlerContext.SelectNodesByPath(xpath);
            if (xmlNodeList != null)
            {
                foreach (XmlElement xmlElement in xmlNodeList)
                {
                    string attribute = xmlElement.GetAttribute(StringDecoder.DecodeString(134923));
                    string attribute2 = xmlElement.GetAttribute(StringDecoder.DecodeString(134948));
                    // Removes every occurrence of the separator followed by the key, so a name
                    // made of a caption, the separator and key "k1" shows just the caption.
                    string str = attribute.Replace(StringDecoder.DecodeString(3782) + attribute2, "");
                    // A node is skipped only when its caption equals the fixed string and the
                    // boolean attribute is true.
                    if (!(str == StringDecoder.DecodeString(74404)) ||
                        !this.GetBoolAttribute(StringDecoder.DecodeString(134975), false))
                    {
                        ButtonEx buttonEx = this.CreateButton(str, this.OnItemClicked, this.View, true);
                        buttonEx.Name = attribute;
                        this.Items.Add(buttonEx);
                        this.itemKeys.Add(attribute2);
                        if (value != null)
                        {
                            XmlElement xmlElement2 = value.SelectSingleNode(StringDecoder.DecodeString(135018) + attribute2) as XmlElement;
                            if (xmlElement2 != null)
                            {
                                this.StoreObject(buttonEx, xmlElement2);
                            }
                        }
                    }
                }
                this.CreateHorizontalStack(this.Items);
            }
        }

        public override string GetValue()
        {
            return null;
        }

        public override XmlElement BuildXml(XmlDocument document)
        {
            return this.SerializeItems(document, false, this.itemKeys);
        }

        /// <summary>
        /// Every button gets the same kind, whatever its index.
        /// </summary>
        protected override Rank GetActionKind(int index)
        {
            return Rank.Rank5;
        }

        public TextPair CreateReport()
        {
            return base.BuildResultMessage();
        }
    }
}
