/*
 * Extends the activity with handlers that read results left on the shared application object, a
 * search of the form tree by node type, and the building or refreshing of configured status rows.
 * UpdateSelection, ShowAnnotationResult and HandleGenericResult take values from the application's
 * shared state and pass them to page items, panels or drawing elements. UpdateSelection finds its
 * targets through FindItemsOfType. LoadItems creates one row per recognised template type on its
 * first call and relabels the same rows by position on later calls, with AddNamedEntry handling
 * two of those types. The location listener records the location as a property before passing it
 * on.
 */
using System;
using System.Collections.ObjectModel;
using System.Resources;
using System.Xml;
using App.Configuration;
using Storage;
using Annotation;

namespace App {
	public partial class LocationActivity : global::Annotation.ActivityBase, global::Android.Locations.ILocationListener {

		/// <summary>
		/// Acts only on a callback result of kind Stage2 whose value is a two-element int array
		/// with a non-negative first element. Any other shape returns at once, and the page is not
		/// released.
		/// </summary>
		public void UpdateSelection (PageLinkItem pageItem, string pageName, bool isDirect) {
			Result2 result = global::nornedex.General.Forms.ConfiguredApplication.theApp.Callback;
			if (result == null) {
				return;
			}
			if (result.Kind!=ScoringStage.Stage2) {
				return;
			}
			if (!(result.Value is int[])) {
				return;
			}
			int[] values = (int[])result.Value;
			if (values.Length!=2) {
				return;
			}
			if (values [0]<0) {
				return;
			}
			int selectedIndex = values [0];
			// Defaults to one below the selected index and becomes the selected index only when a
			// link item with a matching title is found. For example, values {3, 7} in direct mode
			// selects 7 on the item and releases 2, while an indirect call with a matching title
			// selects 3 and releases 3.
			int releaseIndex = selectedIndex - 1;
			// When the mode and the presence of an item disagree (direct with no item, or indirect
			// with an item), no selection is made, but the page is still released below.
			if ((isDirect == true) && (pageItem != null)) {
				pageItem.SelectIndex (values [1]);
			} else if ((isDirect == false) && (pageItem == null)) {
				// FindItemsOfType returns null rather than an empty collection when nothing
				// matches, so this null test is what sends control to the scribble branch.
				System.Collections.ObjectModel.Collection<TabNode> pageItems = this.FindItemsOfType (typeof(PageLinkItem));
				if (pageItems!=null) {
					foreach (TabNode node in pageItems) {
						PageLinkItem linkItem = (PageLinkItem)node;
						if (linkItem.PageTitle != null && linkItem.PageTitle == pageName) {
							linkItem.SelectIndex (selectedIndex);
							releaseIndex = selectedIndex;
						}
					}
				} else {
					System.Collections.ObjectModel.Collection<TabNode> scribbles = this.FindItemsOfType (typeof(ScribbleElement));
					if (scribbles!=null && scribbles.Count>0) {
						((ScribbleElement)scribbles [0]).OpenPopupTemplate ();
					}
				}
			}
			// Runs for every call that passed the shape checks, whichever selection branch ran.
			nornedex.General.Forms.ConfiguredApplication.theApp.ReleasePage (pageName, releaseIndex);
			return;
		}

		public void ShowAnnotationResult (AnnotationPanel panel) {
			panel.RefreshFromDocument (global::nornedex.General.Forms.ConfiguredApplication.theApp.LayeredResults.LayeredAnnotationResult);
			return;
		}

		/// <summary>
		/// With an element, the cached generic result is applied to it directly. With null, a
		/// processor is built from the invoking result identifier, its context is loaded from the
		/// store, and the live drawing is processed with the invoking asset, template and result.
		/// </summary>
		public void HandleGenericResult (ScribbleElement element) {
			if(element!=null) {
				element.ApplyPopupResult (global::nornedex.General.Forms.ConfiguredApplication.theApp.GenericCache.GenericResult);
			} else {
				FormXmlProcessor processor = new FormXmlProcessor (global::nornedex.General.Forms.ConfiguredApplication.theApp.InvokingNugget.InvokingResultGuid);
				processor.Context = global::nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetPageRecord(processor.ContextId);
				// Looks the asset up by id when the invoking id is positive; otherwise it uses the
				// invoking guid.
				ItemRecord2 asset = global::nornedex.General.Forms.ConfiguredApplication.theApp.InvokingNugget.InvokingAssetId>0 ? global::nornedex.General.Forms.ConfiguredApplication.theApp.Store.FindRecordById (global::nornedex.General.Forms.ConfiguredApplication.theApp.InvokingNugget.InvokingAssetId) : global::nornedex.General.Forms.ConfiguredApplication.theApp.Store.FindRecordByGuid (global::nornedex.General.Forms.ConfiguredApplication.theApp.InvokingNugget.InvokingAssetGuid);
				// Both codes stay at -1 when the asset is missing, the property is absent or its
				// text does not parse. They reach ProcessLiveDrawing together as one IntPoint.
				int tempExpansionCodeID = -1;
				int tempExpansionCodeListID = -1;
				if (asset!=null) {
					if (asset.Properties.ContainsKey (StringDecoder.DecodeString (102738))) {
						tempExpansionCodeID = ViewHelpers.ParseIntOrDefault (asset.Properties [StringDecoder.DecodeString (102738)].ToString (), -1);
					}
					if (asset.Properties.ContainsKey (StringDecoder.DecodeString (102741))) {
						tempExpansionCodeListID = ViewHelpers.ParseIntOrDefault (asset.Properties [StringDecoder.DecodeString (102741)].ToString (), -1);
					}
				}
				ScribbleElement.ProcessLiveDrawing (global::nornedex.General.Forms.ConfiguredApplication.theApp.InvokingNugget.InvokingAssetId, global::nornedex.General.Forms.ConfiguredApplication.theApp.InvokingNugget.InvokingAssetGuid, global::nornedex.General.Forms.ConfiguredApplication.theApp.InvokingNugget.InvokingTemplateId, global::nornedex.General.Forms.ConfiguredApplication.theApp.GenericCache.GenericResult, new IntPoint (tempExpansionCodeID, tempExpansionCodeListID), processor.Context, element, processor, this);
			}
			return;
		}

		/// <summary>
		/// Searches exactly three levels below Bridge: sections, their controls and the controls'
		/// children. It compares exact runtime types, so subclasses of itemType are not collected.
		/// The casts throw if a node is not of the expected type, and the method returns null when
		/// nothing matches.
		/// </summary>
		public System.Collections.ObjectModel.Collection<TabNode> FindItemsOfType (System.Type itemType) {
			System.Collections.ObjectModel.Collection<TabNode> items = null;
			foreach (ConfigurableNode section in this.Bridge.Children) {
				foreach (ConfigurableNode control in ((FormSection)section).Children) {
					foreach (ConfigurableNode child in ((ControlNode)control).Children) {
						TabNode node = (TabNode)child;
						if (node.GetType ()==itemType) {
							if (items==null) {
								items = new System.Collections.ObjectModel.Collection<TabNode> ();
							}
							items.Add (node);
						}
					}
				}
			}
			return items;
		}

		/// <summary>
		/// Uses index -1 with no handlers or bindings, so the two index-formatted row types get a
		/// false flag.
		/// </summary>
		protected bool LoadItems (ControlNode node) {
			return this.LoadItems (node, -1, null, null, null, null, null);
		}

		/// <summary>
		/// Does nothing and returns false unless the configuration contains the selected element
		/// and node is not null. Only the date-type row can set the return value to true.
		/// </summary>
		protected bool LoadItems (ControlNode node, int index, EventHandler clickHandler, EventHandler longClickHandler, EventHandler focusHandler, EventHandler blurHandler, Collection<ElementBinding> bindings) {
			bool result = false;
			if (this.ConfigSource.SelectElement (StringDecoder.DecodeString (148330))!=null) {
				if (node != null) {
					bool created = false;
					// Results is created, and rows are added, only when it is null on entry. Later
					// calls relabel Results[i] by position, so they depend on the configuration
					// yielding the same sequence of recognised types each time.
					if (this.Results==null) {
						this.Results = new Collection<ViewRenderer> ();
						created = true;
					}
					int i = 0;
					foreach (System.Xml.XmlElement element in this.ConfigSource.GetNodes (StringDecoder.DecodeString (148359))) {
						string templatetype = XmlHelper.ReadAttribute (element, StringDecoder.DecodeString (6761), null);
						// The counter advances only for elements with a template type, keeping it
						// aligned with the rows added; an unrecognised non-empty type neither
						// adds a row nor advances it.
						if (string.IsNullOrEmpty (templatetype)==false) {
							string labelText = "";
							bool hasPending = false;
							if (templatetype == StringDecoder.DecodeString (148398)) {
								// With pending records, the label is formatted from three store
								// counts and flagged; with none, the label is empty and the flag
								// is false.
								if (global::nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetPendingCount ()>0) {
									labelText = string.Format (global::nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString (2131427438), global::nornedex.General.Forms.ConfiguredApplication.Instance.Store.CountPrimaryRecords(), global::nornedex.General.Forms.ConfiguredApplication.Instance.Store.CountSecondaryRecords(), global::nornedex.General.Forms.ConfiguredApplication.Instance.Store.CountRows());
									hasPending=true;
								}
								if (created==true) {
									this.Results.Add (node.AddToggleElement (element, hasPending, labelText));
								} else {
									this.Results [i].SetLabel (labelText, hasPending);
								}
							} else if (templatetype == StringDecoder.DecodeString (148407)) {
								string lastdate = global::nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetValue (global::nornedex.General.Forms.ConfiguredApplication.Instance.KeyLogout);
								string curDate = global::nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetValue (global::nornedex.General.Forms.ConfiguredApplication.Instance.KeyRegister);
								string dateText = null;
								bool bSave = false;
								// Sets bSave only when the logout value equals today's formatted
								// date and the register value does not. For example, logout
								// stamped today and register stamped yesterday gives the first
								// text and an enabled row; every other case gives the second text.
								if (string.IsNullOrEmpty (lastdate)==false) {
									if (nornedex.General.Utilities.Misc.FormatDate (DateTime.Now)==lastdate) {
										if (nornedex.General.Utilities.Misc.FormatDate (DateTime.Now)!=curDate) {
											dateText = StringDecoder.DecodeString (148533);
											bSave=true;
										} else {
											dateText = StringDecoder.DecodeString (148554);
										}
									} else {
										dateText = StringDecoder.DecodeString (148554);
									}
								} else {
									dateText = StringDecoder.DecodeString (148554);
								}
								if (bSave==false) {
									// Returns true when no save applies, the stored profile value
									// is missing or not today, and the register value is not
									// today.
									string validationdate = global::nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetValue (global::nornedex.General.Forms.ConfiguredApplication.Instance.KeyProfile);
									if (string.IsNullOrEmpty (validationdate) || validationdate!=nornedex.General.Utilities.Misc.FormatDate (DateTime.Now)) {
										if (curDate!=nornedex.General.Utilities.Misc.FormatDate (DateTime.Now)) {
											result=true;
										}
									}
								}
								if (created==true) {
									this.Results.Add (node.AddToggleElement (element, true, dateText));
								} else {
									this.Results [i].SetLabel (dateText, true);
								}
								// i still points at the row just added or updated, because the
								// counter advances only after this branch ends.
								this.Results [i].SetEnabled (bSave);
							} else if (templatetype == StringDecoder.DecodeString (148470)) {
								string signature = global::nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetValue (global::nornedex.General.Forms.ConfiguredApplication.Instance.KeyLogin);
								if (string.IsNullOrEmpty (signature)==false) {
									// The format comes from the element's attribute and receives
									// the signature as its only argument; without a signature the
									// label stays empty and the flag is false.
									labelText = string.Format (XmlHelper.GetAttributeText (element, StringDecoder.DecodeString (68316), null, global::nornedex.General.Forms.ConfiguredApplication.Instance.AppSettingValue), signature);
								}
								if (created==true) {
									this.Results.Add (node.AddToggleElement (element, string.IsNullOrEmpty (signature)==false, labelText));
								} else {
									this.Results [i].SetLabel (labelText, string.IsNullOrEmpty (signature)==false);
								}
							} else if (templatetype == StringDecoder.DecodeString (148428)) {
								this.AddNamedEntry (node, i, LinkKind.PrimaryDateKey, LinkKind.PrimaryChangeKey, XmlHelper.GetAttributeText (element, StringDecoder.DecodeString (68316), null, global::nornedex.General.Forms.ConfiguredApplication.Instance.AppSettingValue), created, element);
							} else if (templatetype == StringDecoder.DecodeString (148497)) {
								this.AddNamedEntry (node, i, LinkKind.SecondaryDateKey, LinkKind.SecondaryChangeKey, XmlHelper.GetAttributeText (element, StringDecoder.DecodeString (68316), null, global::nornedex.General.Forms.ConfiguredApplication.Instance.AppSettingValue), created, element);
							} else if (templatetype == StringDecoder.DecodeString (148514)) {
								// The caller's index fills the format, and the row is flagged
								// unless the index is -1.
								labelText = string.Format (XmlHelper.GetAttributeText (element, StringDecoder.DecodeString (68316), null, global::nornedex.General.Forms.ConfiguredApplication.Instance.AppSettingValue), index);
								if (created==true) {
									this.Results.Add (node.AddToggleElement (element, (!(index==-1)), labelText, clickHandler, longClickHandler, focusHandler, blurHandler, bindings));
								} else {
									this.Results [i].SetLabel (labelText, (!(index==-1)));
								}
							} else if (templatetype == StringDecoder.DecodeString (148449)) {
								labelText = string.Format (XmlHelper.GetAttributeText (element, StringDecoder.DecodeString (68316), null, global::nornedex.General.Forms.ConfiguredApplication.Instance.AppSettingValue), index);
								if (created==true) {
									this.Results.Add (node.AddToggleElement (element, (!(index==-1)), labelText, clickHandler, longClickHandler, focusHandler, blurHandler, bindings));
								} else {
									this.Results [i].SetLabel (labelText, (!(index==-1)));
								}
							} else {
								continue;
							}
							i++;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Fills format with the date text as argument 0 and a status message as argument 1. Both
		/// are null when no date value is stored, and the row is then unflagged. The row is enabled
		/// only when the stored change date parses later than the stored date. For example, a date
		/// of the 1st with a change on the 3rd marks the row out of sync.
		/// </summary>
		private void AddNamedEntry (ControlNode node, int index, string dateKey, string changeKey, string format, bool isNew, System.Xml.XmlElement element) {
			var dateValue = global::nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetValue (dateKey);
			var changeValue = global::nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetValue (changeKey);
			bool isOutOfSync = false;
			bool isValid = false;
			string date = null;
			string outsyncMessage = null;
			if (string.IsNullOrEmpty (dateValue)==false) {
				isValid = true;
				date = string.Format (StringDecoder.DecodeString (148591), nornedex.General.Utilities.Misc.ToShortDateCompactFromString(dateValue));
				if ((string.IsNullOrEmpty (changeValue)==false)) {
					DateTime geoDate = nornedex.General.Utilities.Misc.ParseDate (dateValue);
					if (nornedex.General.Utilities.Misc.ParseDate (changeValue) > geoDate) {
						isOutOfSync=true;
						outsyncMessage = string.Format (StringDecoder.DecodeString (148618), nornedex.General.Utilities.Misc.ToShortDateCompactFromString(changeValue));
					}
				}

				if (isOutOfSync==false) {
					outsyncMessage = StringDecoder.DecodeString (148645);
				}
			}

			string value = string.Format (format, date, outsyncMessage);
			if (isNew == true) {
				this.Results.Add (node.AddToggleElement (element, isValid, value));
			} else {
				this.Results [index].SetLabel (value, isValid);
			}
			// Relies on index matching the row's position, which holds because LoadItems advances
			// its counter once per row added.
			this.Results [index].SetEnabled (isOutOfSync);
		}

		/// <summary>
		/// An XmlDocumentActivity reads the attribute from its handler configuration; any other
		/// activity selects a value whose path is a fixed prefix followed by the control name.
		/// </summary>
		internal string ResolveAssetPath (string controlName) {
			string value = null;
			if (this is XmlDocumentActivity) {
				value = ((XmlDocumentActivity)this).HandlerContext.Configuration.ReadAttribute (controlName);
			} else {
				value = this.SelectValue (StringDecoder.DecodeString (62265)+controlName);
			}
			return value;
		}

		public void RaiseChanged () {
			// With no subscribers this is a no-op; subscribers receive null event arguments.
			if(this.changed!=null) {
				this.changed(this, null);
			}
		}

		void global::Android.Locations.ILocationListener.OnLocationChanged (global::Android.Locations.Location location) {
			// The property is set before HandleLocation runs. A null location appends null, which
			// string concatenation drops, leaving only the prefix.
			this.SetProperty (StringDecoder.DecodeString (3232), StringDecoder.DecodeString (148716) + (!object.ReferenceEquals (location, null) ? location.ToString () : null));
			this.HandleLocation (location);
		}

		/// <summary>
		/// Returns the stored CurrentLocation without querying any location provider.
		/// </summary>
		internal global::Android.Locations.Location GetLastLocation () {
			return CurrentLocation;
		}
	}
}
