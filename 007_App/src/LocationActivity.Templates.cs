/*
 * Expands a '$'-separated template formula into text by resolving each piece against page lookups,
 * stored data-property values, settings or the layout's own formatting, and provides related
 * helpers for the activity. ExpandTemplate is the core: it walks the pieces in order, picks a
 * branch by prefix, and builds the result from store queries made through ConfiguredApplication.
 * AppendPageItems caches config entries per list in CachedPages, so each list is fetched from the
 * store only once. The remaining members build a small XML config element, mark the listener as
 * registered, attach location handlers to the current session, and hold a dialog's id, path and
 * label.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Android.Locations;
using nornedex.General.Forms;
using Storage;
using Annotation;

namespace App
{
	public partial class LocationActivity : ActivityBase, ILocationListener
	{
		/// <summary>
		/// Splitting on '$' turns "a$b" into the pieces "a" and "b". Each piece is tested against
		/// the prefixes in the order below, and only the first match is used. Every prefixed branch
		/// except the literal one reads the field after the first ':', so a matching piece with no
		/// colon throws.
		/// </summary>
		public string ExpandTemplate(IResultDocument localLayout, string sFormula)
		{
			String[] equationPieces = sFormula.Split('$');
			string output = "";
			foreach (string piece in equationPieces)
			{
				if (piece.StartsWith(StringDecoder.DecodeString(2747)))
				{
					string layoutObjectFormID = piece.Split(':')[1];
					if (localLayout != null)
					{
						// When the page ID equals this particular value and AllowEmptyPage is off,
						// the whole expansion returns an empty string and discards any text
						// already built.
						if (layoutObjectFormID == StringDecoder.DecodeString(5887))
						{
							if (!AllowEmptyPage)
							{
								return "";
							}
						}
						output += App.AcquirePage(layoutObjectFormID, localLayout.GetDocumentId()).ToString();
					}
				}
				else if (piece.StartsWith(StringDecoder.DecodeString(149733)))
				{
					// The two-field form, such as "x:code", resolves a single property ID. Longer
					// forms go through a linked record instead.
					int iReachThroughPropertyID = -1;

					string[] specialsPieces = piece.Split(':');
					string specialsCode = specialsPieces[1];

					if (specialsPieces.Length == 2)
					{
						if (!String.IsNullOrEmpty(specialsCode))
						{
							// If the stored value does not parse, TryParse leaves the ID at zero,
							// not -1, before the lookup; without a layout it stays -1.
							if (localLayout != null)
								Int32.TryParse(localLayout.Substitute(specialsCode, ""), out iReachThroughPropertyID);
							output = ConfiguredApplication.theApp.Store.T_CDPValues(iReachThroughPropertyID).ToString();
						}
						else
						{
							// With an empty code, the ID comes from a ResultDialogActivity's
							// PageIndex. Any other layout keeps -1.
							if (localLayout is ResultDialogActivity)
							{
								iReachThroughPropertyID = (localLayout as ResultDialogActivity).PageIndex;
							}
							output = ConfiguredApplication.theApp.Store.T_CDPValues(iReachThroughPropertyID).ToString();
						}
					}
					else
					{
						// values collects distinct IDs. If no linked record is found, it stays
						// empty and T_CDPValues receives an empty list.
						List<int> values = new List<int>();
						int iCollectedDataPropertyID = -1;
						ItemRecord2 linkedCollectedData = null;

						if (specialsCode == StringDecoder.DecodeString(104715))
						{
							if (localLayout is ResultDialogActivity)
							{
								iCollectedDataPropertyID = (localLayout as ResultDialogActivity).Height;
							}
							else if (localLayout is XmlDocumentActivity)
							{
								// Any failure while reaching SecondaryId is swallowed, which
								// leaves the ID at -1 for the record lookup.
								try
								{
									iCollectedDataPropertyID = (localLayout as XmlDocumentActivity).HandlerContext.Context.SecondaryId;
								}
								catch (System.Exception)
								{
								}
							}

							linkedCollectedData = ConfiguredApplication.theApp.Store.FindRecordById(iCollectedDataPropertyID);
						}
						else if (specialsCode == StringDecoder.DecodeString(104740))
						{
							if (localLayout is ResultDialogActivity)
							{
								iCollectedDataPropertyID = (localLayout as ResultDialogActivity).Width;
							}
							else if (localLayout is XmlDocumentActivity)
							{
								try
								{
									iCollectedDataPropertyID = (localLayout as XmlDocumentActivity).HandlerContext.Context.SourceId;
								}
								catch (System.Exception)
								{
								}
							}

							linkedCollectedData = ConfiguredApplication.theApp.Store.FindRecordById(iCollectedDataPropertyID);
						}
						else if (specialsCode == StringDecoder.DecodeString(104765))
						{
							linkedCollectedData = ConfiguredApplication.theApp.Store.FindRecordById(ConfiguredApplication.Instance.CurrentUser.UserId);
						}

						if (linkedCollectedData != null)
						{
							int propertyID = -1;
							// The third field names a property on the linked record. Its value is
							// turned into text and parsed, so a value that is not numeric yields
							// 0.
							Int32.TryParse(((specialsPieces.Length > 2 && specialsPieces[2] != null) ? linkedCollectedData.Properties[specialsPieces[2]] : -1).ToString(), out propertyID);

							// With exactly three fields, the property ID itself is added. With
							// four or more, it is treated as a list ID: for each entry, the
							// integer named by the fourth field is read (default -1), and each
							// distinct result is kept once.
							if (specialsPieces.Length == 3)
							{
								if (values.IndexOf(propertyID) == -1)
								{
									values.Add(propertyID);
								}
							}
							else
							{
								foreach (ConfigEntry CDProperty in ConfiguredApplication.theApp.Store.GetEntries(propertyID))
								{
									int iIndex = ConfiguredApplication.theApp.Store.GetItemInt(CDProperty.Id, specialsPieces[3], -1);
									if (values.IndexOf(iIndex) == -1)
									{
										values.Add(iIndex);
									}
								}
							}
						}
						output = ConfiguredApplication.theApp.Store.T_CDPValues(values).ToString();
					}
				}
				else if (piece.StartsWith(StringDecoder.DecodeString(149750)))
				{
					string[] ar = piece.Split(':');
					string propertyName = ar[1];
					string result = "";
					if (localLayout != null)
					{
						result = ConfiguredApplication.theApp.Store.GetSettingText(
						localLayout.GetPageCount(), propertyName);
					}
					// The third field is the fallback. For example, "prefix:key:dflt" yields
					// "dflt" when the stored setting is empty or there is no layout. A piece with
					// only two fields throws in that case.
					if (string.IsNullOrEmpty(result))
					{
						result = ar[2];
					}
					output += result;
				}
				else if (piece.StartsWith(StringDecoder.DecodeString(149767)))
				{
					string[] ar = piece.Split(':');
					string propertyName = ar[1];
					string result = ConfiguredApplication.theApp.Store.GetSetting(
						ConfiguredApplication.Instance.CurrentUser.UserId, propertyName);
					if (string.IsNullOrEmpty(result))
					{
						result = ar[2];
					}
					output += result;
				}
				else if (piece.StartsWith(StringDecoder.DecodeString(149784)))
				{
					string[] ar = piece.Split(':');
					string propertyName = ar[1];
					string result = "";
					if (localLayout != null)
					{
						result = ConfiguredApplication.theApp.Store.GetSettingValue(
						localLayout.GetInstanceCount(), propertyName);
					}
					if (string.IsNullOrEmpty(result))
					{
						result = ar[2];
					}
					output += result;
				}
				else if (piece.StartsWith(StringDecoder.DecodeString(4050)))
				{
					// Literal text: the first character of the piece is dropped and the rest is
					// copied unchanged.
					output += piece.Substring(1);
				}
				else if (localLayout != null)
				{
					output += localLayout.FormatText(piece);
				}

			}  // end for each piece
			return output;
		}

		/// <summary>
		/// On the first request for a listId, the store's entries are saved in CachedPages. Later
		/// requests reuse the cached entries without asking the store again. Entries are appended
		/// to whatever items already holds.
		/// </summary>
		internal void AppendPageItems(ChoiceField2.ChoiceItemList items, int listId)
		{
			if (!CachedPages.ContainsKey(listId))
			{
				CachedPages.Add(listId, ConfiguredApplication.Instance.Store.GetEntries(listId));
			}
			foreach (ConfigEntry entry in CachedPages[listId])
			{
				items.Add(entry);
			}
		}

		/// <summary>
		/// Builds a three-level element: a root, one group child and one item child inside it, with
		/// fixed attribute values. All element names and attribute values come from StringDecoder.
		/// </summary>
		public XmlElement ToXmlElement()
		{
			XmlElement root = GetConfigElement(StringDecoder.DecodeString(124895));
			root.SetAttribute(StringDecoder.DecodeString(68316), "");
			root.SetAttribute(StringDecoder.DecodeString(92910), StringDecoder.DecodeString(2359));
			root.SetAttribute(StringDecoder.DecodeString(124904), StringDecoder.DecodeString(2359));
			XmlElement group = GetConfigElement(StringDecoder.DecodeString(114701));
			XmlElement item = GetConfigElement(StringDecoder.DecodeString(114737));
			root.AppendChild(group);
			group.AppendChild(item);
			item.SetAttribute(StringDecoder.DecodeString(68316), StringDecoder.DecodeString(124943));
			item.SetAttribute(StringDecoder.DecodeString(114750), StringDecoder.DecodeString(124952));
			return root;
		}

		#region Location Methods

		internal void MarkListenerRegistered()
		{
			IsLoaded = true;
		}

		/// <summary>
		/// Handler for a service-connected event. Each call adds another subscription of the four
		/// location handlers to the current session, so running it twice would deliver each
		/// location event twice.
		/// </summary>
		private void SubscribeLocationEvents(object sender, ServiceConnectedEventArgs e)
		{
			ViewHelpers.LogInfo(StringDecoder.DecodeString(149799));

			ConfiguredApplication.theApp.CurrentSession.LocationChanged += OnLocationChanged;
			ConfiguredApplication.theApp.CurrentSession.ProviderDisabled += OnProviderDisabled;
			ConfiguredApplication.theApp.CurrentSession.ProviderEnabled += OnProviderEnabled;
			ConfiguredApplication.theApp.CurrentSession.StatusChanged += OnStatusChanged;
		}  // end SubscribeLocationEvents

		#endregion

		/// <summary>
		/// Mutable holder for a dialog's id, path and label. The constructor sets all three, and
		/// the properties can change them afterwards.
		/// </summary>
		public class DialogSettings
		{
			private string idValue;
			private string pathValue;
			private string labelValue;

			public DialogSettings(string id, string path, string label)
			{
				idValue = id;
				pathValue = path;
				labelValue = label;
			}

			public string Label
			{
				get
				{
					return labelValue;
				}
				set
				{
					labelValue = value;
				}
			}

			public string Path
			{
				get
				{
					return pathValue;
				}
				set
				{
					pathValue = value;
				}
			}

			public string Id
			{
				get
				{
					return idValue;
				}
				set
				{
					idValue = value;
				}
			}
		}
	}
}
