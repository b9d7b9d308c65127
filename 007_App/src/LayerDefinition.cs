/*
 * Builds a layer definition from an XML element, either given directly or fetched by index from
 * the application's layered results. Load stores the element and reads the name, description and
 * caption attributes. It trims the name at a marker and wraps each selected child element as a
 * LayerEntry in a new collection.
 */
using System.Xml;
using nornedex;
using nornedex.General.Forms;
namespace App
{
	public class LayerDefinition
	{
		private int layerId;
		private LayerEntryCollection entries;
		private XmlElement element;
		private string name;
		private string description;
		private string caption;
		public LayerDefinition(XmlElement source)
		{
			Load(source);
		}
		public LayerDefinition(int definitionIndex)
		{
			// Both constructors end in Load, so a definition built from an index holds the element
			// returned for that index.
			XmlElement definition = ConfiguredApplication.theApp.LayeredResults.GetLayerDefinition(definitionIndex);
			Load(definition);
		}
		public string Caption
		{
			get
			{
				return caption;
			}
			set
			{
				caption = value;
			}
		}
		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				description = value;
			}
		}
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}
		public LayerEntryCollection Entries
		{
			get
			{
				// Creates an empty collection on demand, so the getter never returns null, even
				// after null is assigned.
				if (entries == null)
				{
					entries = new LayerEntryCollection();
				}
				return entries;
			}
			set
			{
				entries = value;
			}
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
		private void Load(XmlElement source)
		{
			element = source;
			name = source.GetAttribute(StringDecoder.DecodeString(92509), "");
			description = source.GetAttribute(StringDecoder.DecodeString(102755), "");
			// Keeps only the text before the first marker; a name without the marker stays whole.
			if (name.IndexOf(StringDecoder.DecodeString(5076)) != -1)
			{
				name = name.Substring(0, name.IndexOf(StringDecoder.DecodeString(5076)));
			}
			caption = source.GetAttribute(StringDecoder.DecodeString(73249));
			entries = new LayerEntryCollection();
			foreach (XmlElement child in element.SelectNodes(StringDecoder.DecodeString(119631)))
			{
				LayerEntry entry = new LayerEntry(child);
				entries.Add(entry);
			}
		}
	}
}
