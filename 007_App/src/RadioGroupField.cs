/*
 * Radio-button field that appends choices from up to two stored lists, each named by an integer
 * attribute, and records which choice the user checks. Item clicks go to OnItemChecked, which maps
 * the clicked button to its choice index through FindIndex and stores it in CheckedIndex.
 */
using System;
using System.Xml;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using nornedex.General;
using nornedex.Android.UI;


namespace App
{
	/// <summary>
	/// Radio button field whose choices come from stored lists.
	/// </summary>
	public class RadioGroupField : ChoiceField2
	{
		public RadioGroupField(ControlNode parent, XmlElement element)
			: this(parent, element, ToggleMode.On) { }

		protected int CheckedIndex = -1;

		public RadioGroupField(ControlNode parent, XmlElement element, ToggleMode mode)
			: base(parent, element, mode, false)
		{
			LoadList(StringDecoder.DecodeString(136775));
			LoadList(StringDecoder.DecodeString(136816));
			itemList.Clicked = new EventHandler(OnItemChecked);
		}

		private void LoadList(string attributeName)
		{
			int listId = GetIntAttribute(attributeName, -1);
			if (listId != -1)
			{
				// The layout is refreshed and items are appended only for an attribute that is
				// present, so an absent attribute adds nothing.
				RefreshLayout();
				Activity.AppendPageItems(itemList, listId);
			}
		}

		private void OnItemChecked(object sender, EventArgs e)
		{
			RadioButton button = (RadioButton)sender;
			CheckedIndex = FindIndex(button);
		}

		/// <summary>
		/// itemList entries are either RadioRow wrappers, which return their Index, or bare
		/// RadioButtons, whose view tag is cast to int. The result is -1 when no entry holds the
		/// button.
		/// </summary>
		protected int FindIndex(RadioButton button)
		{
			for (int i = 0; i < itemList.Count; i++)
			{
				if (itemList[i] is RadioRow)
				{
					RadioRow row = (RadioRow)itemList[i];
					if (row.Button == button)
					{
						return row.Index;
					}
				}
				else if ((RadioButton)itemList[i] == button)
				{
					return (int)GetViewTag(button);
				}
			}
			return -1;
		}
	}
}
