/*
 * Combo-box field that fills its list from up to two stored lists, each named by an integer
 * attribute. When it is given an empty value and an attribute has the expected setting, it selects
 * the first entry.
 */
using System.Xml;

using Android.Content;
using Android.Views;
using Android.Widget;


namespace App
{
	public class ListSelectField : ComboPreference
	{
		protected int CheckedIndex = -1;

		public ListSelectField(ControlNode parent, XmlElement element)
                    : base(parent, element)
		{
			LoadList(StringDecoder.DecodeString(136775));
			LoadList(StringDecoder.DecodeString(136816));
		}

		private void LoadList(string attributeName)
		{
			int listId = GetIntAttribute(attributeName, -1);
			if (listId != -1)
			{
				nornedex.General.Forms.ConfiguredApplication.Instance.Store.BindItems(ComboBox, listId, null, null, false, -1, false, null, null);
			}
			// Runs even when nothing was bound. After both constructor calls, ListIdInUse holds
			// the second attribute's id, or -1 if that attribute is absent.
			ComboBox.ListIdInUse = listId;
		}

                public override void SetValue(string text)
		{
			base.SetValue(text);

			if (string.IsNullOrEmpty(text))
			{
				if (ReadAttribute(StringDecoder.DecodeString(92910), StringDecoder.DecodeString(67916)) == StringDecoder.DecodeString(2359))
				{
					// Guards against an empty combo box, where setting index 0 would point at no
					// entry.
					if (ViewHelpers.GetItemCount(ComboBox) > 0)
					{
						ComboBox.SelectedIndex = 0;
					}
				}
			}
		}
	}
}
