/*
 * Loads one settings document per distinct store id resolved from a list of GUIDs, keeping
 * first-seen order, and answers queries across those documents in that order. Entries can be null
 * when the store returns no document, so both queries skip null entries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;


namespace App
{
	public class SettingsCollection : Collection<SettingsDocument2>
	{
		public SettingsCollection(List<Guid> documentGuids) : base()
		{
            // GUIDs that resolve to the same id are loaded once: ids 4, 7, 4 give two documents, 4
            // then 7.
            List<int> documentIds = new List<int>();
			foreach (Guid documentGuid in documentGuids)
			{
				int documentId = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetIdByGuid(documentGuid);
				if (-1 == documentIds.IndexOf(documentId))
				{
					documentIds.Add(documentId);
				}
			}
			using (List<int>.Enumerator enumerator = documentIds.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					int documentId = enumerator.Current;
					base.Add(SettingsDocument2.FromId(documentId));
				}
			}
		}
		
		public bool ContainsValue(string parameterName)
		{
			using (IEnumerator<SettingsDocument2> enumerator = base.Items.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					string setting = enumerator.Current == null ? null : enumerator.Current.ReadAttribute(parameterName);
					if (!string.IsNullOrEmpty(setting) && "" != setting)
					{
						return true;
					}
				}
			}
			return false;
		}
		
		public string PrimaryValue
		{
			get
			{
				using (IEnumerator<SettingsDocument2> enumerator = base.Items.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						// The first document in load order with a non-empty value wins; with none
						// the result is an empty string rather than null.
						string setting = enumerator.Current == null ? null : enumerator.Current.ReadAttribute("workforce:IwExtra2");
						if (!string.IsNullOrEmpty(setting))
						{
							return setting;
						}
					}
				}
				return "";
			}
		}
	}

}
