/*
 * Wraps one XML layer entry and reads its layer id, definition index, title and label once, at
 * construction. SortOrder is read from the element on each access instead. HasDamage treats an
 * entry without a definition index as a leaf and checks the current or delivery damage results for
 * its layer. Otherwise it loads the indexed LayerDefinition and asks each of that definition's
 * entries in turn.
 */
using System.Xml;
using nornedex;
using nornedex.General.Forms;
using App.Configuration;
namespace App
{
	public class LayerEntry
	{
		private int layerId;
		private int definitionIndex;
		private ElementList elements;
		private string title;
		private XmlElement element;
		private string label;
		public LayerEntry(XmlElement source)
		{
			// A missing id or index becomes -1, and an index of -1 marks the entry as a leaf.
			layerId = XmlHelper.GetIntAttribute(source, StringDecoder.DecodeString(6761), -1);
			title = XmlHelper.ReadAttribute(source, StringDecoder.DecodeString(105560), StringDecoder.DecodeString(120146));
			definitionIndex = XmlHelper.GetIntAttribute(source, StringDecoder.DecodeString(119374), -1);
			label = XmlHelper.ReadAttribute(source, StringDecoder.DecodeString(73249), "");
			element = source;
		}
		public string Title
		{
			get
			{
				return title;
			}
		}
		public int DefinitionIndex
		{
			get
			{
				return definitionIndex;
			}
			set
			{
				definitionIndex = value;
			}
		}
		public bool HasDamage()
		{
			return HasDamage(false);
		}
		public bool HasDamage(bool delivery)
		{
			if (definitionIndex == -1)
			{
				XmlNodeList results = null;
				if (!delivery)
				{
					results = ConfiguredApplication.theApp.LayeredResults.CurrentDamageResult(layerId);
				}
				else
				{
					results = ConfiguredApplication.theApp.LayeredResults.DeliveryDamageResult(layerId);
				}
				if (results != null)
				{
					foreach (XmlElement result in results)
					{
						// A result counts only when this attribute is above zero and its item code
						// is present and not one that IsItemCodeSix accepts; the first such result
						// returns true.
						if (XmlHelper.GetIntAttribute(result, StringDecoder.DecodeString(119669), -1) > 0)
						{
							int itemCode = XmlHelper.GetIntAttribute(result, StringDecoder.DecodeString(94713), -1);
							if (itemCode != -1)
							{
								if (!ItemCodes.IsItemCodeSix(itemCode))
								{
									return true;
								}
							}
						}
					}
				}
			}
			else
			{
				if (elements == null)
				{
					elements = new ElementList();
				}
				// The definition is rebuilt on each call, and the search stops at the first entry
				// that reports damage.
				LayerDefinition definition = new LayerDefinition(definitionIndex);
				foreach (LayerEntry entry in definition.Entries)
				{
					if (entry.HasDamage(delivery))
					{
						return true;
					}
				}
			}
			return false;
		}
		public int LayerId
		{
			get
			{
				return layerId;
			}
			set
			{
				layerId = value;
			}
		}
		public XmlElement Element
		{
			get
			{
				return element;
			}
		}
		public int SortOrder
		{
			get
			{
				return XmlHelper.GetIntAttribute(element, StringDecoder.DecodeString(119319), -1);
			}
		}
		public string Label
		{
			get
			{
				return label;
			}
		}
	}
}
