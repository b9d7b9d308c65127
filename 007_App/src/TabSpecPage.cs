/*
 * Holds one tab page's size and order, plus a numeric field that is created on first use and then
 * filled from XML elements.
 */
using System.Xml;
using Android.Widget;

namespace App
{
	public class TabSpecPage : TabPageBase
	{
		public ScribbleElement contentCache;

		public int width;
		public int height;
		public int order;

		public TabSpecPage(TabHost.TabSpec spec, int width, int height) : base(spec)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// Records the order, creates the field if missing, and then sets its value only when an
		/// element is given.
		/// </summary>
		internal void AppendElement(XmlElement x, int li)
		{
			order = li;

			if (contentCache == null)
			{
				CreateCache(li);
			}
			if (x != null)
			{
				ViewHelpers.LogInfo(StringDecoder.DecodeString(92831) + x.OuterXml);
				contentCache.SetValue(x);
			}
		}

		internal void CreateCache(int li)
		{
			var node = FindElement(StringDecoder.DecodeString(301));
			node.SetAttribute(StringDecoder.DecodeString(63451), StringDecoder.DecodeString(92874));
			// Passes the host view's width for both size arguments.
			contentCache = Host.AddNumericField(node, ViewHelpers.GetWidth(Host.View), ViewHelpers.GetWidth(Host.View), li, false);
		}
	}
}
