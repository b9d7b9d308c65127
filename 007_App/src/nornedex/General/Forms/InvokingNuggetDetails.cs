/*
 * Carries a set of values describing an invocation: the result Guid, the invoking unique name, its
 * instance number and its list item id. It also holds table cell, combo, template, asset, file
 * name, custom mapping and popup details. Every value is a plain get/set property, so the type can
 * go through XmlSerializer, while the owner-drawn list item is kept out of XML.
 * SetInvokingComboGenericTag stores a combo tag as either an int or a Guid and resets the other.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Serialization;
using App;

namespace nornedex.General.Forms
{
	/// <summary>
	/// PreserveAttribute with AllMembers keeps every member from being stripped by the Xamarin
	/// linker, which reflection-based XML serialization depends on.
	/// </summary>
	[global::Android.Runtime.PreserveAttribute(AllMembers=true)] public class InvokingNuggetDetails
	{
		private System.Guid m_invokingResultGuid;
		private string m_invokingNuggetUniqueName;
		private int m_invokingNuggetInstanceNum;
		private int m_invokingPageRepeatListItemId;
		private int m_invokingTableRow;
		private int m_invokingTableColumn;
		private int m_invokingComboSelectedId;
		private System.Guid m_invokingComboSelectedGuid;
		private int m_invokingComboGenericTagInt;
		private System.Guid m_invokingComboGenericTagGuid;
		private int m_invokingTemplateId;
		private int m_invokingAssetId;
		private System.Guid m_invokingAssetGuid;
		private int m_invokingAssetLocation;
		private string m_invokingShortFileName;
		private System.Xml.XmlElement m_invokingCustomMapping;
		private System.Guid m_guidInvokingPopup;
		[System.Xml.Serialization.XmlIgnoreAttribute]
		private ItemGroup m_invokingOwnerDrawnListItem;
		/// <summary>
		/// XmlSerializer needs this parameterless constructor to create instances.
		/// </summary>
		public InvokingNuggetDetails()
		{
		}
		/// <summary>
		/// The other fields keep their defaults: 0 for ints, Guid.Empty for Guids and null for the
		/// rest.
		/// </summary>
		public InvokingNuggetDetails(System.Guid resultGuid, string invokingUniqueName, int repeatInstanceNum, int pageRepeatListItemId)
		{
			m_invokingResultGuid = resultGuid;
			m_invokingNuggetUniqueName = invokingUniqueName;
			m_invokingNuggetInstanceNum = repeatInstanceNum;
			m_invokingPageRepeatListItemId = pageRepeatListItemId;
		}
		public System.Guid InvokingResultGuid
		{
			get { return m_invokingResultGuid; }
			set { m_invokingResultGuid = value; }
		}
		public string InvokingNuggetUniqueName
		{
			get { return m_invokingNuggetUniqueName; }
			set { m_invokingNuggetUniqueName = value; }
		}
		public int InvokingNuggetInstanceNum
		{
			get { return m_invokingNuggetInstanceNum; }
			set { m_invokingNuggetInstanceNum = value; }
		}
		public int InvokingPageRepeatListItemId
		{
			get { return m_invokingPageRepeatListItemId; }
			set { m_invokingPageRepeatListItemId = value; }
		}
		public int InvokingTableRow
		{
			get { return m_invokingTableRow; }
			set { m_invokingTableRow = value; }
		}
		public int InvokingTableColumn
		{
			get { return m_invokingTableColumn; }
			set { m_invokingTableColumn = value; }
		}
		public int InvokingComboSelectedId
		{
			get { return m_invokingComboSelectedId; }
			set { m_invokingComboSelectedId = value; }
		}
		public System.Guid InvokingComboSelectedGuid
		{
			get { return m_invokingComboSelectedGuid; }
			set { m_invokingComboSelectedGuid = value; }
		}
		public int InvokingComboGenericTagInt
		{
			get { return m_invokingComboGenericTagInt; }
			set { m_invokingComboGenericTagInt = value; }
		}
		public System.Guid InvokingComboGenericTagGuid
		{
			get { return m_invokingComboGenericTagGuid; }
			set { m_invokingComboGenericTagGuid = value; }
		}
		public int InvokingTemplateId
		{
			get { return m_invokingTemplateId; }
			set { m_invokingTemplateId = value; }
		}
		public int InvokingAssetId
		{
			get { return m_invokingAssetId; }
			set { m_invokingAssetId = value; }
		}
		public System.Guid InvokingAssetGuid
		{
			get { return m_invokingAssetGuid; }
			set { m_invokingAssetGuid = value; }
		}
		public int InvokingAssetLocation
		{
			get { return m_invokingAssetLocation; }
			set { m_invokingAssetLocation = value; }
		}
		public string InvokingShortFileName
		{
			get { return m_invokingShortFileName; }
			set { m_invokingShortFileName = value; }
		}
		public System.Xml.XmlElement InvokingCustomMapping
		{
			get { return m_invokingCustomMapping; }
			set { m_invokingCustomMapping = value; }
		}
		public System.Guid GuidInvokingPopup
		{
			get { return m_guidInvokingPopup; }
			set { m_guidInvokingPopup = value; }
		}
		/// <summary>
		/// The tag goes into one of two fields and the other is set to a sentinel: 7 gives an int
		/// of 7 and Guid.Empty, a Guid gives that Guid and -1, and null gives Guid.Empty and -1. A
		/// tag of any other type leaves both fields as they were.
		/// </summary>
		internal void SetInvokingComboGenericTag(object comboTagCouldBeIntOrGuid)
		{
			if (comboTagCouldBeIntOrGuid == null)
			{
				this.m_invokingComboGenericTagGuid = System.Guid.Empty;
				this.m_invokingComboGenericTagInt = -1;
			}

			if (comboTagCouldBeIntOrGuid is int)
			{
				this.m_invokingComboGenericTagInt = (int)comboTagCouldBeIntOrGuid;
				this.m_invokingComboGenericTagGuid = System.Guid.Empty;
			}
			else if (comboTagCouldBeIntOrGuid is System.Guid)
			{
				this.m_invokingComboGenericTagGuid = (System.Guid)comboTagCouldBeIntOrGuid;
				this.m_invokingComboGenericTagInt = -1;
			}
		}
		/// <summary>
		/// This property is not written to or read from XML, so on a deserialized instance it is
		/// null.
		/// </summary>
		[System.Xml.Serialization.XmlIgnoreAttribute]
		public ItemGroup InvokingOwnerDrawnListItem
		{
			get { return m_invokingOwnerDrawnListItem; }
			set { m_invokingOwnerDrawnListItem = value; }
		}
	}
}
