/*
 * Fills SQLite command parameters from an XML configuration element. The constructor picks two
 * optional child sections of that element. For each section that exists and is enabled,
 * ApplyParameters finds the child named after the current node and hands it to BindParameter.
 * BindParameter concatenates that child's items into one string in a target parameter. Some items
 * read the SqliteStore last passed to HandleEvent.
 */
using System;
using System.Xml;
using Mono.Data.Sqlite;
using nornedex.General.Utilities;
namespace Transfers
{
	public class XmlParameterBinder : ISyncTarget
	{
		/// <summary>
		/// Set by HandleEvent and read by BindParameter; while null, items that look up page fields
		/// or settings add nothing.
		/// </summary>
		Storage.SqliteStore currentMessage;
		XmlElement settings;
		XmlElement parameterSettings;
		XmlElement currentValueSettings;
		/// <summary>
		/// A null element leaves both sections null, so ApplyParameters then binds nothing.
		/// </summary>
		public XmlParameterBinder (XmlElement element)
		{
			this.settings = element;
			if (element != null) {
				parameterSettings = this.settings.SelectSingleNode (StringTable.ReadString (601)) as XmlElement;
				currentValueSettings = this.settings.SelectSingleNode (StringTable.ReadString (113)) as XmlElement;
			}
		}
		public void HandleEvent (Storage.SqliteStore message)
		{
			currentMessage = message;
		}
		void ISyncTarget.ApplyParameters (bool isUpdate, string nodeName, SqliteParameterCollection parameters)
		{
			if (parameterSettings != null) {
				// An update always binds; otherwise the section's boolean attribute decides,
				// defaulting to true when absent.
				if (isUpdate || App.Configuration.XmlHelper.GetBoolAttribute (parameterSettings, StringTable.ReadString (1), true)) {
					SqliteParameter existing = null;
					if (parameters.Contains (StringTable.ReadString (18))) {
						existing = parameters [StringTable.ReadString (18)];
					}
					BindParameter (parameters, (parameterSettings.SelectSingleNode (nodeName)) as XmlElement, StringTable.ReadString (41), StringTable.ReadString (52), existing, isUpdate);
				}
			}
			if (currentValueSettings != null) {
				if (isUpdate || App.Configuration.XmlHelper.GetBoolAttribute (currentValueSettings, StringTable.ReadString (1), true)) {
					// The target parameter name comes from a format string and an attribute of the
					// section, which has its own default.
					string target = string.Format (StringTable.ReadString (77), App.Configuration.XmlHelper.ReadAttribute (currentValueSettings, StringTable.ReadString (86), StringTable.ReadString (113)));
					BindParameter (parameters, (currentValueSettings.SelectSingleNode (nodeName)) as XmlElement, StringTable.ReadString (134), target, null, isUpdate);
				}
			}
		}
		void BindParameter (SqliteParameterCollection parameters, XmlElement element, string itemPath, string targetName, SqliteParameter existing, bool isUpdate)
		{
			// On update, a non-empty string already in the existing parameter is copied to the
			// target as is, and the item list is skipped.
			if (isUpdate) {
				if (existing != null) {
					string existingValue = existing.Value as string;
					if (!string.IsNullOrEmpty (existingValue)) {
						parameters [targetName].Value = existingValue;
						return;
					}
				}
			}
			if (element != null) {
				XmlNodeList items = element.SelectNodes (itemPath);
				string result = "";
				// Items are joined with the element's separator attribute, which is added only
				// once result is non-empty: literal items x and y with separator - give x-y.
				foreach (XmlElement item in items) {
					string text = item.InnerText;
					if (!string.IsNullOrEmpty (result)) {
						result += App.Configuration.XmlHelper.ReadAttribute (element, StringTable.ReadString (143), StringTable.ReadString (154));
					}
					if (text == StringTable.ReadString (157)) {
						result += Misc.FormatDate (Storage.SqliteStore.ToDateTime (parameters [StringTable.ReadString (184)].Value).Date);
					} else if (text.StartsWith (StringTable.ReadString (213))) {
						if (currentMessage != null) {
							string fieldName = text.Substring (7);
							result += currentMessage.GetPageField ((int)parameters [StringTable.ReadString (228)].Value, fieldName);
						}
					} else if (parameters.IndexOf (text) != -1) {
						result += parameters [text].Value.ToString ();
					} else if (text == StringTable.ReadString (251)) {
						if (currentMessage != null) {
							result += currentMessage.GetSetting (StringTable.ReadString (268) + ((int)parameters [StringTable.ReadString (365)].Value).ToString ());
						}
					} else if (text == StringTable.ReadString (388)) {
						if (currentMessage != null) {
							result += currentMessage.GetSetting (StringTable.ReadString (405) + ((int)parameters [StringTable.ReadString (228)].Value).ToString ());
						}
					} else if (text.StartsWith (StringTable.ReadString (502))) {
						SqliteParameter contentParameter = parameters [StringTable.ReadString (511)];
						if (contentParameter != null) {
							string content = (string)contentParameter.Value;
							if (!string.IsNullOrEmpty (content)) {
								XmlDocument document = new XmlDocument ();
								document.LoadXml (content);
								if (text.Contains (StringTable.ReadString (526))) {
									if (text.EndsWith (StringTable.ReadString (539))) {
										// Assigns rather than appends, so the filtered XML
										// replaces whatever earlier items built.
										result = RemoveLowRows (document, StringTable.ReadString (552));
									} else if (text.EndsWith (StringTable.ReadString (567))) {
										result = RemoveLowRows (document, StringTable.ReadString (580));
									}
								} else {
									XmlNode node = document.SelectSingleNode (StringTable.ReadString (591) + text.Substring (4));
									if (node != null) {
										result += node.Value;
									}
								}
							}
						}
					} else {
						if (!string.IsNullOrEmpty (text)) {
							result += text;
						}
					}
				}
				parameters [targetName].Value = result;
			}
		}
		string RemoveLowRows (XmlDocument document, string path)
		{
			// The row list is queried afresh on each pass, and after a removal index steps back so
			// the row that moved into that slot is examined. With attribute values 50 then 120, 50
			// is removed, index returns to 0, and 120 is kept. A row missing the attribute counts
			// as -1 and is removed.
			for (int index = 0; index < document.SelectNodes (string.Format (StringTable.ReadString (591) + path, new object[] { })).Count; index++) {
				XmlElement row = (document.SelectNodes (string.Format (StringTable.ReadString (591) + path, new object[] { }))) [index] as XmlElement;
				if (row != null) {
					if (App.Configuration.XmlHelper.GetIntAttribute (row, StringTable.ReadString (596), -1) < 100) {
						row.ParentNode.RemoveChild (row);
						index--;
					}
				}
			}
			return document.OuterXml;
		}
	}
	internal class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute (string str)
		{
		}
	}
}
