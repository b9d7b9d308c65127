/*
 * Handles location fixes for the activity and computes integer and decimal values and totals from
 * the form and from result documents. Location callbacks arrive through ILocationListener and
 * reach HandleLocation. HandleLocation uses IsBetterLocation to decide whether CurrentLocation is
 * replaced, then writes the fix into the matching fields. The lookup and total helpers walk the
 * same three-level tree of Root sections, nodes and child fields. GetIntValue and GetDecimalValue
 * try the form first and fall back to the result document when the form read gives -1.
 * CalculateTotal can also build an XML document of rows and load it into a source option group.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;

using Android.Content;
using Android.Database;
using Android.Locations;
using Android.OS;

using nornedex.General.Forms;
using Annotation;
using Transfers;
using Storage;

namespace App
{
	public partial class LocationActivity : ActivityBase, ILocationListener
	{
		/// <summary>
		/// Sets a status property, then acts only when the fix beats CurrentLocation: it stores the
		/// fix and writes its text into every child whose element name is one of three names. Every
		/// child is cast to TabNode, and every matching field is cast to ComboOptionControl, so
		/// they must be of those types.
		/// </summary>
		private void HandleLocation(Location location)
		{
			SetProperty(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(148755));
			// A null location can pass here only when CurrentLocation is null;
			// location?.ToString() then adds nothing to the concatenated text.
			if (IsBetterLocation(location, CurrentLocation))
			{
				CurrentLocation = location;
				foreach (FormSection section in Root.Children)
				{
					foreach (ControlNode node in section.Children)
					{
						foreach (ConfigurableNode child in node.Children)
						{
							TabNode field = (TabNode)child;
							// The status property and the field value are set once for each
							// matching field, not once for each fix.
							if (field.Element.Name != StringDecoder.DecodeString(96688)
								&& field.Element.Name != StringDecoder.DecodeString(96707)
								&& field.Element.Name != StringDecoder.DecodeString(96730))
							{
								continue;
							}
							SetProperty(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(148716) + location?.ToString() + StringDecoder.DecodeString(148830));
							((ComboOptionControl)field).ChangeValue(StringDecoder.DecodeString(95447) + location?.ToString());
						}
					}
				}
			}
		}

		/// <summary>
		/// Within shortTimeoutMs of the current fix, accuracy decides: a more accurate fix wins,
		/// and a newer fix wins if it is not less accurate. A newer fix that is less accurate wins
		/// only if it comes from the same provider and is at most 200 worse. Example: newer by less
		/// than the timeout, accuracy 50 against 30, gives a delta of 20, so it is accepted only
		/// from the same provider.
		/// </summary>
		protected bool IsBetterLocation(Location location, Location currentBestLocation)
		{
			// With no current best, any candidate is accepted, including null.
			if (currentBestLocation == null)
			{
				return true;
			}
			if (location == null)
			{
				return false;
			}
			// Beyond the timeout window in either direction, age alone decides and accuracy is
			// never compared.
			long timeDelta = location.Time - currentBestLocation.Time;
			bool isSignificantlyNewer = timeDelta > shortTimeoutMs;
			bool isSignificantlyOlder = timeDelta < -shortTimeoutMs;
			bool isNewer = timeDelta > 0L;
			if (isSignificantlyNewer)
			{
				return true;
			}
			if (isSignificantlyOlder)
			{
				return false;
			}
			// Android accuracy is a radius in metres, so a smaller value is better. The int cast
			// truncates toward zero: 10.4 against 10.0 gives 0, which counts as neither more nor
			// less accurate, so a newer fix then passes the next check.
			int accuracyDelta = (int)(location.Accuracy - currentBestLocation.Accuracy);
			bool isLessAccurate = accuracyDelta > 0;
			bool isMoreAccurate = accuracyDelta < 0;
			bool isSignificantlyLessAccurate = accuracyDelta > 200;
			bool isFromSameProvider = IsSameProvider(location.Provider, currentBestLocation.Provider);
			if (isMoreAccurate)
			{
				return true;
			}
			if (isNewer && !isLessAccurate)
			{
				return true;
			}
			if (isNewer && !isSignificantlyLessAccurate && isFromSameProvider)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Two null providers count as the same; a null and a non-null provider do not.
		/// </summary>
		private bool IsSameProvider(string firstProvider, string secondProvider)
		{
			if (firstProvider == null)
			{
				return secondProvider == null;
			}
			return firstProvider == secondProvider;
		}

		/// <summary>
		/// Acts only on the first disabled notice. It shows the settings dialog if the provider is
		/// still off, and because LocationRequested stays true afterwards, later notices do
		/// nothing.
		/// </summary>
		void ILocationListener.OnProviderDisabled(string provider)
		{
			if (!LocationRequested)
			{
				if (!LocationService.IsProviderEnabled(provider))
				{
					ShowSettingsDialog();
				}
				LocationRequested = true;
			}
		}

		/// <summary>
		/// Seeds a fix from the provider's last known location as soon as the provider is enabled.
		/// That location may be null, and IsBetterLocation handles the null.
		/// </summary>
		void ILocationListener.OnProviderEnabled(string provider)
		{
			SetProperty(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(148855) + provider);
			if (LocationService != null)
			{
				if (!string.IsNullOrEmpty(provider))
				{
					Location location = LocationService.GetLastKnownLocation(provider);
					HandleLocation(location);
				}
			}
		}

		/// <summary>
		/// Status changes are ignored.
		/// </summary>
		void ILocationListener.OnStatusChanged(string provider, Availability status, Bundle extras)
		{
		}

		/// <summary>
		/// Clicking the dialog runs OnDialogClick2, which starts the intent.
		/// </summary>
		internal void ShowSettingsDialog()
		{
			nornedex.General.Forms.ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(148894), StringDecoder.DecodeString(149046), new EventHandler<DialogClickEventArgs>(OnDialogClick2));
		}

		private void OnDialogClick2(object sender, DialogClickEventArgs e)
		{
			// The intent carries only an action string, with no data or extras.
			Intent intent = new Intent(StringDecoder.DecodeString(149081));
			this.StartActivity(intent);
		}

		/// <summary>
		/// Each read creates a new delegate to the virtual OnSettingChanged, so an override in a
		/// derived class is the method that runs.
		/// </summary>
		public SyncUpdateHandler SettingChanged { get { return new SyncUpdateHandler(OnSettingChanged); } }

		/// <summary>
		/// The base implementation does nothing.
		/// </summary>
		protected virtual void OnSettingChanged(string n, UiCallbackDispatcher ps) { }


		/// <summary>
		/// Pushes a new entry from one combo box into every other combo box on the form that uses
		/// the same list id. Origin is skipped so it is not updated twice, and origin is
		/// dereferenced as soon as another combo box is found.
		/// </summary>
		internal void UpdateComboBoxEntries(int parentNodeHashCode, Guid listId, string newValue, nornedex.General.Forms.ComboBoxEx origin)
		{
			foreach (FormSection section in Root.Children)
			{
				foreach (ControlNode node in section.Children)
				{
					foreach (ConfigurableNode child in node.Children)
					{
						// Children that are not IComboHost become null and are skipped.
						IComboHost host = (TabNode)child as IComboHost;
						if (host != null)
						{
							nornedex.General.Forms.ComboBoxEx cbx = host.GetComboBox();
							if (cbx != null && cbx != origin)
							{
								if (cbx.ListIdInUse == origin.ListIdInUse)
								{
									cbx.SetNewEntry(parentNodeHashCode, listId, newValue, false, false);
								}
							}
						}
					}
				}
			}

		}

        /// <summary>
        /// Another name for IsPaused; reads and writes go straight through to it.
        /// </summary>
        public bool IsUpdating
        {
            get { return IsPaused; }
            set { IsPaused = value; }
        }

		/// <summary>
		/// Queries the content resolver for one column and returns its value from the first row. It
		/// returns null when there is no cursor, when the cursor has no rows, or on any exception,
		/// including a missing column.
		/// </summary>
		public string GetFilePathFromUri(global::Android.Net.Uri contentURI)
		{
			try
			{
				string[] projection = new string[] { StringDecoder.DecodeString(149164) };
				ICursor cursor = this.ContentResolver.Query(contentURI, projection, null, null, null);
				if (cursor != null && cursor.Count > 0)
				{
					cursor.MoveToFirst();
					int column_index = cursor.GetColumnIndexOrThrow(StringDecoder.DecodeString(149164));
					return cursor.GetString(column_index);
				}
			}
			catch (Exception)
			{
				return null;
			}
			return null;
		}

		/// <summary>
		/// A special name returns alreadyLooked itself. Otherwise ReadInt runs, and -1 marks not
		/// found; the result document is then asked, and an XmlElement result is parsed from its
		/// attribute. If the document gives nothing and no field exists at index alreadyLooked, the
		/// lookup retries at index 0. Example: index 3 with no field retries at 0, and at 0 the
		/// retry branch cannot fire, so the recursion stops.
		/// </summary>
		public int GetIntValue(IResultDocument docElement, string attributeOrElementName, int alreadyLooked, int callerOrCurrentContextMemberIndex)
		{
			if (attributeOrElementName == StringDecoder.DecodeString(149175))
			{
				return alreadyLooked;
			}
			int result = ReadInt(attributeOrElementName, alreadyLooked, callerOrCurrentContextMemberIndex);
			// With no document, the -1 from ReadInt is returned unchanged.
			if (result == -1 && docElement != null)
			{
				object o = docElement.GetValue(callerOrCurrentContextMemberIndex, attributeOrElementName, alreadyLooked);
				if (o != null)
				{
					XmlElement el = o as XmlElement;
					if (el != null)
					{
						result = ValueParser.ParseInt(el.GetAttribute(StringDecoder.DecodeString(67932), ""));
					}
				}
				else if (alreadyLooked > 0)
				{
					if (FindField(attributeOrElementName, alreadyLooked, callerOrCurrentContextMemberIndex) == null)
					{
						return GetIntValue(docElement, attributeOrElementName, 0, callerOrCurrentContextMemberIndex);
					}
				}
			}

			return result;
		}


		/// <summary>
		/// Follows the same stages as GetIntValue. A second special name reads the document's
		/// figure through ReadDecimal(docElement), and -1 is again the not-found marker.
		/// </summary>
		public decimal GetDecimalValue(IResultDocument docElement, string attributeOrElementName, int alreadyLooked, int callerOrCurrentContextMemberIndex)
		{
			if (attributeOrElementName == StringDecoder.DecodeString(149175))
			{
				return alreadyLooked;
			}
			if (attributeOrElementName == StringDecoder.DecodeString(149210))
			{
				return ReadDecimal(docElement);
			}
			decimal result = ReadDecimal(attributeOrElementName, alreadyLooked, callerOrCurrentContextMemberIndex);
			if (result == -1 && docElement != null)
			{
				object o = docElement.GetValue(callerOrCurrentContextMemberIndex, attributeOrElementName, alreadyLooked);
				if (o != null)
				{
					XmlElement el = o as XmlElement;
					if (el != null)
					{
						result = ValueParser.ParseDecimal(el.GetAttribute(StringDecoder.DecodeString(67932), ""));
					}
				}
				else if (alreadyLooked > 0)
				{
					if (FindField(attributeOrElementName, alreadyLooked, callerOrCurrentContextMemberIndex) == null)
					{
						return GetDecimalValue(docElement, attributeOrElementName, 0, callerOrCurrentContextMemberIndex);
					}
				}
			}

			return result;
		}


		/// <summary>
		/// A name without the prefix looks up one field. An option group returns its own total.
		/// Otherwise the method returns a stored integer for context names with the checked prefix,
		/// or sums the indexed fields. A prefixed name walks every field and sums option-group
		/// totals, or counts selections in chosen-ids mode. Unmatched cases return -1.
		/// </summary>
		public int CalculateTotal(IResultDocument docElement, string attributeOrElementName, string nodeAttributeNameOnContext, int alreadyLooked, int callerOrCurrentContextMemberIndex)
		{
			if (!attributeOrElementName.StartsWith(StringDecoder.DecodeString(91903)))
			{
				TabNode totalPath = FindField(attributeOrElementName, alreadyLooked, callerOrCurrentContextMemberIndex);
				if (totalPath != null)
				{
					if (totalPath is OptionGroupControl)
					{
						return ((OptionGroupControl)totalPath).GetIntTotal(nodeAttributeNameOnContext);
					}
					else
					{
						int total = 0;
						if (!string.IsNullOrEmpty(nodeAttributeNameOnContext))
						{
							if (nodeAttributeNameOnContext.StartsWith(StringDecoder.DecodeString(149237)))
							{
								// The index is parsed from attributeOrElementName, not from the
								// context name, and a value of 0 or less returns 0. The context
								// name must contain a colon, because the text after its first
								// colon names the stored control.
								int fillInLayoutIndex = this.ParseInt(attributeOrElementName);
								if (fillInLayoutIndex > 0)
								{
									string fillInControlName = nodeAttributeNameOnContext.Split(':')[1];
									return nornedex.General.Forms.ConfiguredApplication.theApp.Store.GetItemInt(fillInLayoutIndex, fillInControlName, 0);
								}
								return 0;
							}
						}
						// sum of all indexed children
						for (int i = 0; i < 100; i++)
						{
							IIndexed lc = FindField(attributeOrElementName, i, -1) as IIndexed;
							if (lc == null)
							{
								break;
							}
							if (lc.Index > 0)
							{
								total += lc.Index;
							}
						}
						return total;
					}
				}
			}
			else
			{
				if (attributeOrElementName == StringDecoder.DecodeString(149175))
				{
					return alreadyLooked;
				}
				else if (attributeOrElementName == StringDecoder.DecodeString(149210))
				{
					return (int)ReadDecimal(docElement);
				}
				int total = 0;
				bool needRecalcRowTotals = false;
				// When no source group is found, no rows are collected and the multiplier stays 1.
				OptionGroupControl source = FindField(StringDecoder.DecodeString(136009), alreadyLooked, callerOrCurrentContextMemberIndex) as OptionGroupControl;

				XmlDocument sourceDoc = null;
				XmlElement sourceDocRoot = null;

				decimal sourceControlValue = 1.0M;
				if (source != null && docElement != null)
				{
					string sourceFigure =
						FormXmlProcessor.GetAttributeValue(docElement.GetXml(),
						StringDecoder.DecodeString(149254));
					if (!string.IsNullOrEmpty(sourceFigure))
					{
						ViewHelpers.TryParseDecimal(sourceFigure, out sourceControlValue, null);
					}
				}
				Collection<int> chosenIds = null;
				// The text after the first underscore is split on commas; unparsable and duplicate
				// ids are dropped, so "4,7,4,x" yields ids 4 and 7.
				if (attributeOrElementName.StartsWith(StringDecoder.DecodeString(149289)))
				{
					chosenIds = new Collection<int>();
					string[] chosenIdStrings = attributeOrElementName.Split('_')[1]
						.Split(',');
					foreach (string chosenIdString in chosenIdStrings)
					{
						int id = -1;
						if (int.TryParse(chosenIdString, out id))
						{
							if (chosenIds.IndexOf(id) == -1)
							{
								chosenIds.Add(id);
							}
						}
					}
				}

				foreach (FormSection section in Root.Children)
				{
					foreach (ControlNode node in section.Children)
					{
						foreach (ConfigurableNode child in node.Children)
						{
							TabNode field = (TabNode)child;
							if (field is OptionGroupControl)
							{
								OptionGroupControl group = (OptionGroupControl)field;
								// In counting mode (chosenIds set) the total is a count of fields.
								if (chosenIds == null)
									total += group.GetIntTotal(nodeAttributeNameOnContext, sourceControlValue);
								// Rows of every other option group are serialized, and the source
								// itself is excluded. The shared document is created on the first
								// row that needs it.
								if (source != null && field != source)
								{
									foreach (FieldRowPanel linefriend in group.Rows)
									{
										if (sourceDoc == null)
										{
											sourceDoc = new XmlDocument();
											sourceDocRoot = sourceDoc.CreateElement(StringDecoder.DecodeString(129733));
											sourceDoc.AppendChild(sourceDocRoot);
										}
										XmlElement friendElement = sourceDoc.CreateElement(StringDecoder.DecodeString(63472));
										if (linefriend.SaveToXml(friendElement))
										{

											// When a row saved no such attribute, it is derived as
											// selected index times multiplier divided by 100.
											// Example: index 3 and multiplier 2.5 give 7.5,
											// written as 0.075.
											if (!(friendElement.HasAttribute(StringDecoder.DecodeString(136287))))
											{
												decimal linefriendFigure = linefriend.GetSelectedIndex(0) * sourceControlValue;
												friendElement.SetAttribute(StringDecoder.DecodeString(136287), (linefriendFigure / 100M).ToString(StringDecoder.DecodeString(94708)));
											}
											sourceDocRoot.AppendChild(friendElement);
										}
									}
								}
								needRecalcRowTotals = true;
							}
							else if (field is IComboHost)
							{
								// Only combo boxes whose list id equals the number after the
								// underscore add an element. They add it only when their selection
								// id is positive.
								if (attributeOrElementName.StartsWith(StringDecoder.DecodeString(149320)))
								{
									string attributeOrElementIdString = attributeOrElementName.Split('_')[1];
									int attributeOrElementId = -1;
									if (int.TryParse(attributeOrElementIdString, out attributeOrElementId))
									{
										if (((IComboHost)field)
											.GetComboBox().ListIdInUse == attributeOrElementId)
										{
											int compId = ((IComboHost)field)
												.GetComboBox().SelectedId();
											if (compId > 0)
											{
												if (sourceDoc == null)
												{
													sourceDoc = new XmlDocument();
													sourceDocRoot = sourceDoc.CreateElement(StringDecoder.DecodeString(129733));
													sourceDoc.AppendChild(sourceDocRoot);
												}
												XmlElement childIdEnt = sourceDoc.CreateElement(StringDecoder.DecodeString(63472));
												childIdEnt.SetAttribute(StringDecoder.DecodeString(7156), nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetRecordName(compId));
												childIdEnt.SetAttribute(StringDecoder.DecodeString(136034), compId.ToString());
												sourceDocRoot.AppendChild(childIdEnt);
												needRecalcRowTotals = true;
											}
										}
									}
								}
							}

							// chosenIds is non-null here because the same prefix test created it.
							// Fields that are neither combo hosts nor ChoiceField2 keep -1 and
							// count only if -1 was among the chosen ids.
							if (attributeOrElementName.StartsWith(StringDecoder.DecodeString(149289)))
							{
								Int32 compId = -1;
								if (field is IComboHost)
								{
									compId = ((IComboHost)field).GetComboBox().SelectedId();
								}
								else if (field is ChoiceField2)
								{
									string compIdString = ((ChoiceField2)field)
										.GetValue();
									int id = -1;
									if (Int32.TryParse(compIdString, out id))
									{
										compId = id;
									}
								}
								if (chosenIds.IndexOf(compId) != -1)
								{
									total++;
								}
							}
						}
					}
				}

				// Counting mode returns the count before any source update.
				if (attributeOrElementName.StartsWith(StringDecoder.DecodeString(149289)))
				{
					return total;
				}

				// The source is reloaded and repositioned only when rows were collected. A
				// prefixed name that touched no option group and added no combo entry falls
				// through to -1.
				if (needRecalcRowTotals)
				{
					if (source != null && sourceDoc != null)
					{
						source.SetValue(sourceDoc.DocumentElement);
						source.Root.Reposition(source);
					}
					return total;
				}
			}
			return -1;
		}

		/// <summary>
		/// Parses the document's localized figure; the result is zero when the parent is null or
		/// the value does not parse.
		/// </summary>
		private decimal ReadDecimal(IResultDocument mainParent) {
			if (mainParent != null)
			{
				return ViewHelpers.ParseDecimalOrDefault(mainParent.Localize(StringDecoder.DecodeString(149347)), decimal.Zero);
			}
			return decimal.Zero;
		}
	}
}
