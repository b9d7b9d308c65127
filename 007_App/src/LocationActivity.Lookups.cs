/*
 * Startup checks, dialogs, display metrics and lookup handlers for the location activity.
 * ShowStartupWarnings runs once per run, gated by ConfiguredApplication.Instance.IsEnabled. It may
 * turn location on, and it either asks a single yes/no question, whose answer OnDialogClicked
 * handles, or turns location off. Most lookup handlers read the shared
 * ConfiguredApplication.theApp.Callback result and use its Value to create, resolve or restore
 * entries and push them into a ComboBoxEx. ResolveResultByType and ResolveResultById share one
 * switch pattern over negative reference ids; the first persists what it finds and the second
 * restores it.
 */
using System;
using System.Collections;
using System.Xml;
using Android.Content;
using Android.Graphics;
using Android.Locations;
using Android.Util;

using nornedex.General.Forms;
using Storage;
using Annotation;

namespace App
{
public partial class LocationActivity : ActivityBase, ILocationListener
	{
	/// <summary>
	/// Runs the one-time startup check. When an XmlDocumentActivity already has GPS on, location is
	/// activated straight away. Pending notices and the location prompt are collected into one
	/// yes/no question, and location is deactivated when there is nothing to ask, unless GPS was
	/// activated here.
	/// </summary>
	public virtual void ShowStartupWarnings(System.Object sender, System.EventArgs e)
		{
		// Accumulates the question text; if it is still empty at the end, no dialog is shown.
		string errStr = "";
		bool requiresLocation = false;
		// Only an XmlDocumentActivity consults its configuration, so requiresLocation stays false
		// for other activities and location can still be switched off below.
		if (this is XmlDocumentActivity)
			{
			XmlDocumentActivity mainActivity = (XmlDocumentActivity)(object)this;
			if (mainActivity.HandlerContext != null)
				{
				requiresLocation = mainActivity.HandlerContext.Configuration.RequiresLocation();
				if (requiresLocation)
					SetActiveState(true);
				}
			}
		// The notice block runs only while IsEnabled is false, and it is set to true below on
		// every call.
		if (!ConfiguredApplication.Instance.IsEnabled)
			{
			int nNoticeCount = ConfiguredApplication.Instance.Store.CountUnique();
			// Singular or plural resource strings are picked by count, and the count itself is the
			// second format argument. With 1 notice the third argument is empty; with 3 it is an
			// extra resource string.
			if (nNoticeCount > 0)
				errStr += string.Format(ConfiguredApplication.Instance.GetResourceString(2131427530), nNoticeCount == 1 ? ConfiguredApplication.Instance.GetResourceString(2131427572) : ConfiguredApplication.Instance.GetResourceString(2131427562), nNoticeCount, nNoticeCount == 1 ? "" : ConfiguredApplication.Instance.GetResourceString(2131427514), nNoticeCount == 1 ? ConfiguredApplication.Instance.GetResourceString(2131427573) : ConfiguredApplication.Instance.GetResourceString(2131427587));
			if (this is XmlDocumentActivity)
				{
				// The separator is added only when notice text already exists, so the location
				// prompt never starts with one.
				if (!string.IsNullOrEmpty(errStr))
					errStr += StringDecoder.DecodeString(5396);
				errStr += ConfiguredApplication.Instance.GetResourceString(2131427444);
				}
			}
		// This runs whether or not anything was asked, so a later call skips the notice block but
		// still repeats the configuration check above.
		ConfiguredApplication.Instance.IsEnabled = true; // prevents showing it a second time

		if (!string.IsNullOrEmpty(errStr))
			{
			// The closing question is appended last, and the dialog defaults to its second button;
			// the reply goes to OnDialogClicked.
			errStr += ConfiguredApplication.Instance.GetResourceString(2131427400);
			DialogHandle theAlert = ConfiguredApplication.ShowMessage(errStr, base.Caption, DialogTheme.YesNo, DialogKind.Question, DialogOptions.DefaultButton2, new System.EventHandler<Android.Content.DialogClickEventArgs>(OnDialogClicked));
			}
		else if (!requiresLocation)
			SetActiveState(false);
		}

	/// <summary>
	/// Android reports the positive (Yes) button as -1. Any other reply leaves the active state as
	/// it was before the dialog.
	/// </summary>
	private void OnDialogClicked(object sender, DialogClickEventArgs e)
		{
		if (e.Which == -1)
			SetActiveState(true);
		}

	/// <summary>
	/// Shows the message with no click handler attached.
	/// </summary>
	public void ShowDialog(string szAlertMsg)
		{
		ShowDialog(szAlertMsg, null);
		}

	public void ShowDialog(string szAlertMsg, System.EventHandler<DialogClickEventArgs> mySelectionEvent)
		{
		DialogHandle theAlert = ConfiguredApplication.ShowMessage(szAlertMsg, mySelectionEvent);
		}

	public int
		DisplayDpiY
		{
		get
			{
			// Determine Screen resolution of android phone on run time
			DisplayMetrics metrics = new DisplayMetrics();
			// Fresh metrics are read on every access, and the cast drops any fractional dpi.
			this.WindowManager.DefaultDisplay.GetMetrics(metrics);
			return (int)metrics.Ydpi;
			}
		}

	public int
		DisplayDpiX
		{
		get
			{
			// Determine Screen resolution of android phone on run time
			DisplayMetrics metrics = new DisplayMetrics();
			this.WindowManager.DefaultDisplay.GetMetrics(metrics);
			return (int)metrics.Xdpi;
			}
		}

	public float
		DisplayScale
		{
		get
			{
			// Determine Screen resolution of android phone on run time
			DisplayMetrics metrics = new DisplayMetrics();
			this.WindowManager.DefaultDisplay.GetMetrics(metrics);
			// Width is scaled against 480 pixels and never drops below 1: 720 px gives 1.5, while
			// 320 px or 480 px gives 1.
			return (metrics.WidthPixels <= 480) ? 1 : (float)metrics.WidthPixels / 480;
			}
		}

	public Rect
		PopupBounds
		{
		// Each read returns a new 300 by 300 rectangle at the origin.
		get { return new Rect(0, 0, 300, 300); }
		set { }
		}

	public Rect
		FrameBounds
		{
		get { return new Rect(0, 0, 300, 300); }
		set { }
		}

	public int ToBridgeIndex(int nColor)
		{
		// The result comes straight from Bridge.ScaleWidth.
		return this.Bridge.ScaleWidth(nColor);
		}

	public int FromBridgeIndex(int nColor)
		{
		// The result comes straight from Bridge.ScaleHeight.
		return this.Bridge.ScaleHeight(nColor);
		}

	internal bool AreRequiredEntriesFilled()
		{
		// Walks sections, then controls, then tabs, and returns false at the first ButtonPanel
		// whose AllowNext is false. With no such panel, including no children at all, the result
		// is true.
		foreach (FormSection section in Bridge.Children)
			{
			foreach (ControlNode control in section.Children)
				{
				foreach (TabNode tab in control.Children)
					{
					if (tab is ButtonPanel panel && !panel.AllowNext)
						return false;
					}
				}
			}
		return true;
		}

	public void ApplyLookupSelection(nornedex.General.Forms.ComboBoxEx cb, int nRefID, object dataObj)
		{
		Result2 result = ConfiguredApplication.theApp.Callback;
		// Acts only on a Stage2 callback with a value, which is then cast to a string array.
		if (result == null || result.Kind != ScoringStage.Stage2 || result.Value == null)
			return;

			{
			// message is in the format 
			//     idCaption|otherCaption|listsource|bindingExpr|whichDesiredCaption|whichSearchData
			string[] arrDesired = (string[])result.Value;
			string desiredCaption = arrDesired[0];
			// Fields past the end of the array become empty strings. A two-element array, for
			// example, has no list source, so lsTable stays null.
			string otherCaption = arrDesired.Length > 1 ? arrDesired[1] : "";
			string listSource = arrDesired.Length > 2 ? arrDesired[2] : "";
			ContextInfo lsTable = null;
			if (!string.IsNullOrEmpty(listSource))
				{
				lsTable = new ContextInfo(listSource);
				lsTable.SecondValue = arrDesired.Length > 3 ? arrDesired[3] : "";
				lsTable.ThirdValue = arrDesired.Length > 4 ? arrDesired[4] : "";
				lsTable.FourthValue = arrDesired.Length > 5 ? arrDesired[5] : "";
				}
			// Stays Guid.Empty for an unmatched nRefID or an unexpected dataObj type, and that
			// empty id is still passed to SetNewEntry.
			Guid idToFetch = Guid.Empty;
			switch (nRefID)
				{
				case -100:
					if (dataObj is int)
						{
						int keyToFind = (int)dataObj;
						idToFetch = ConfiguredApplication.Instance.NewFormView(keyToFind, desiredCaption);
						}
					break;
				case -101:
					// This case casts dataObj to int with no type test.
					int keyToFindHere = (int)dataObj;
					idToFetch = ConfiguredApplication.Instance.CreateNuggetFromSource(desiredCaption, keyToFindHere, otherCaption, lsTable, null);
					break;
				// Both int and Guid keys are accepted, each routed to the matching
				// SaveNuggetVersion overload.
				case -102:
					if (dataObj is int)
						{
						int keyValue = (int)dataObj;
						idToFetch = ConfiguredApplication.Instance.SaveNuggetVersion(keyValue, desiredCaption, otherCaption, lsTable, null);
						}
					else if (dataObj is Guid)
						{
						Guid guidID = (Guid)dataObj;
						idToFetch = ConfiguredApplication.Instance.SaveNuggetVersion(guidID, desiredCaption, otherCaption, lsTable, null);
						}
					break;
				case -103:
					if (dataObj is int)
						{
						int otherKey = (int)dataObj;
						idToFetch = ConfiguredApplication.Instance.ResolveGuid(otherKey, lsTable);
						// For this case the combo box caption becomes the list-source field
						// instead of the first field.
						desiredCaption = listSource;
						}
					break;
				}
			if (cb != null)
				{
				cb.SetNewEntry(nRefID, idToFetch, desiredCaption, true, true);
				}
			}
		}

	public void ApplyLinkedValue(nornedex.General.Forms.ComboBoxEx cb, int nRefID, int idInComboBox, System.Guid childID)
		{
		Result2 result = ConfiguredApplication.theApp.Callback;
		// Uses the same Stage2 guard as ApplyLookupSelection; only reference id -200 triggers the
		// notification, with the first field as caption.
		if (result == null || result.Kind != ScoringStage.Stage2 || result.Value == null)
			return;

		string[] arrDesired = (string[])result.Value;
		string desiredCaption = arrDesired[0];
		if (nRefID == -200)
			ConfiguredApplication.Instance.NotifyNewGuidSysVarTopic(idInComboBox, childID, desiredCaption);
		}

	public void ApplyPickedResult(TabNode tab, nornedex.General.Forms.ComboBoxEx cb)
		{
		Result2 result = ConfiguredApplication.theApp.Callback;
		if (result == null || result.Kind != ScoringStage.Stage2)
			return;
		if (cb == null)
			return;
		// The callback value is taken as an int index, and -1 means nothing was picked, leaving
		// the box and selector untouched. A pick of 3 sets the result to "3" and resets a
		// ListSelectorField tab.
		int picked = (int)result.Value;
		if (picked != -1)
			{
			cb.SetResult(picked.ToString());
			if (tab is ListSelectorField selector)
				selector.Reset();
			}
		}

	public void SaveSelectedNode(OptionGroupControl group, int nIndex, int nRow)
		{
		ViewHelpers.LogInfo(StringDecoder.DecodeString(147955) + nIndex.ToString() + StringDecoder.DecodeString(148016) + nRow.ToString());
		// we have to do it from the form level because the form maintains the state of things...
		FormXmlProcessor callerArgs = ConfiguredApplication.theApp.Callback?.Value as FormXmlProcessor;
		if (callerArgs != null)
			{
			string keyName = OptionGroupControl.GetColumnName(group.Element, nIndex);
			XmlDocumentActivity mainActivity = this as XmlDocumentActivity;
			ActionButton theButton = group.Rows[nRow].Cells[nIndex] as ActionButton;
			// The row's own NodeGuid is preferred; rows holding Guid.Empty fall back to the
			// processor's ContextId.
			Guid caseGUID = (group.Rows[nRow].NodeGuid != Guid.Empty) ? group.Rows[nRow].NodeGuid : callerArgs.ContextId;
			// The case id is written onto the root before OuterXml is copied, so the stored copy
			// carries it.
			callerArgs.WorkingDocument.DocumentElement.SetAttribute(StringDecoder.DecodeString(135505), caseGUID.ToString());
			ViewHelpers.LogInfo(StringDecoder.DecodeString(148027) + callerArgs.WorkingDocument.OuterXml);
			// first let's transfer it to this local environment
			XmlDocument xmlRoot = new XmlDocument();
			// xmlRoot only creates the element; newOne is stored detached and never appended to
			// it.
			XmlElement newOne = xmlRoot.CreateElement(keyName);

			newOne.InnerXml = callerArgs.WorkingDocument.OuterXml;
			newOne.SetAttribute(StringDecoder.DecodeString(6951), nornedex.General.Utilities.Misc.FormatTimestamp(DateTime.Now));

			group.SetStoredValue(nRow, nIndex, newOne);

			// Links the activity's context to the case id after the value is stored, then loads
			// the button image.
			ConfiguredApplication.Instance.Store.LinkParent(mainActivity.HandlerContext.ContextId, caseGUID);
			ImageViewFactory.LoadImageInto(this, theButton, StringDecoder.DecodeString(148066), true);
			}
		}

	public void ResolveEntryFromRequest(nornedex.General.Forms.ComboBoxEx cb, int nRefID, int idInComboBox, System.Guid childID, Object valueSet, XmlElement BindPkg)
		{
		ViewHelpers.LogInfo(StringDecoder.DecodeString(148097) + nRefID.ToString());

		Result2 result = ConfiguredApplication.theApp.Callback;
		if (result == null)
			return;
		// Unlike the Stage2 handlers, no stage is checked here; the value only has to be a
		// FormXmlProcessor. The resolved entry is not used further.
		if (result.Value is FormXmlProcessor)
			{
			FormXmlProcessor args = (FormXmlProcessor)result.Value;
			ResolveResultById(nRefID, idInComboBox, childID, valueSet, BindPkg, args);
			}
		}

	public void RefreshEntryFromRequest(nornedex.General.Forms.ComboBoxEx cb, int nRefID, Object valueSet, XmlElement BindPkg)
		{
		ViewHelpers.LogInfo(StringDecoder.DecodeString(148150) + nRefID.ToString());

		Result2 result = ConfiguredApplication.theApp.Callback;
		if (result == null)
			return;
		FormXmlProcessor args = (FormXmlProcessor)result.Value;
		if (args == null)
			return;
		// Puts the entry's Identifier2 and Key into the combo box, but only when an entry with a
		// key was resolved.
		ItemBase theEntry = ResolveResultByType(nRefID, valueSet, BindPkg, args);
		if (cb != null && theEntry != null)
			cb.SetNewEntry(nRefID, theEntry.Identifier2, theEntry.Key, true, true);
		}

	public ItemBase ResolveResultByType(int nRefID, Object linkKey, XmlElement BindPkg, FormXmlProcessor callerArgs)
		{
		ViewHelpers.LogInfo(StringDecoder.DecodeString(148199) + nRefID.ToString());
		ItemBase theEntry = null;
		// Handles -100 to -102 with a final false argument to the parser; other ids are logged and
		// yield null.
		switch (nRefID)
			{
			case -101:
				int keyValue = (int)linkKey;
				theEntry = XmlSettingsParser.ParseIndexed(BindPkg, keyValue, callerArgs, false);
				break;
			case -102:
				if (linkKey is int)
					{
					int termID = (int)linkKey;
					theEntry = XmlSettingsParser.ParseByIndex(BindPkg, termID, callerArgs, false);
					}
				else if (linkKey is System.Guid)
					{
					System.Guid guidID = (System.Guid)linkKey;
					theEntry = XmlSettingsParser.ParseByGuid(BindPkg, guidID, callerArgs, false);
					}
				break;
			case -100:
				theEntry = XmlSettingsParser.ParseNumbered((int)linkKey, callerArgs, false);
				break;
			default:
				ViewHelpers.LogInfo(StringDecoder.DecodeString(148232) + nRefID.ToString());
				break;
			}
		// An entry with an empty Key counts as not found and is never persisted.
		if (theEntry == null || string.IsNullOrEmpty(theEntry.Key))
			return null;
		theEntry.Persist();
		// A SourceItem triggers a second lookup by its Identifier2, and that entry is persisted
		// too when it has a key.
		if (theEntry is SourceItem)
			{
			ItemBase specialEntry = XmlSettingsParser.ParseByGuid(BindPkg, theEntry.Identifier2, callerArgs, false);
			if (!string.IsNullOrEmpty(specialEntry.Key))
				specialEntry.Persist();
			}
		return theEntry;
		}

	public ItemBase ResolveResultById(int nRefID, int idInComboBox, System.Guid childID, Object linkKey, XmlElement BindPkg, FormXmlProcessor callerArgs)
		{
		ViewHelpers.LogInfo(StringDecoder.DecodeString(148287) + nRefID.ToString());
		ItemBase theEntry = null;
		// Mirrors ResolveResultByType for -200 to -202 but passes true to the parser.
		switch (nRefID)
			{
			case -201:
				int keyValue = (int)linkKey;
				theEntry = XmlSettingsParser.ParseIndexed(BindPkg, keyValue, callerArgs, true);
				break;
			case -202:
				if (linkKey is int)
					{
					int termID = (int)linkKey;
					theEntry = XmlSettingsParser.ParseByIndex(BindPkg, termID, callerArgs, true);
					}
				else if (linkKey is System.Guid)
					{
					System.Guid guidID = (System.Guid)linkKey;
					theEntry = XmlSettingsParser.ParseByGuid(BindPkg, guidID, callerArgs, true);
					}
				break;
			case -200:
				theEntry = XmlSettingsParser.ParseNumbered((int)linkKey, callerArgs, true);
				break;
			default:
				ViewHelpers.LogInfo(StringDecoder.DecodeString(148232) + nRefID.ToString());
				break;
			}
		if (theEntry == null || string.IsNullOrEmpty(theEntry.Key))
			return null;
		// Instead of persisting, the entry is restored against the combo box position and the
		// child id.
		theEntry.Restore(idInComboBox, childID);
		return theEntry;
		}
	}
}
