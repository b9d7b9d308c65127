/*
 * Runs the action elements of a form definition against this processor's WorkingDocument.
 * ProcessElement first honours a skip attribute (unless forceProc is set), then requires every
 * expression attribute to pass ValidateAttributes, and then dispatches on the element's tag name
 * to a handler. Handlers edit WorkingDocument, create or update stored entries through
 * ConfiguredApplication.Instance.Store, prompt the user, or reload the store. UpdateEntry loads a
 * second FormXmlProcessor for an existing page, writes a selection or location into it with
 * SetChildValue and SetLocationAttributes, and saves it.
 */
using System;
using System.Collections;
using System.Xml;
using System.Collections.ObjectModel;
using System.Xml.XPath;

using nornedex.General.Forms;
using Transfers;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Support.V7.App;
using Android.Graphics;
using App.Configuration;
using Storage;
using Annotation;


namespace App
{
	public partial class FormXmlProcessor : IPageProvider
	{
		private bool PromptForSelection(XmlElement el, LocationActivity maa)
		{
			// Builds one XPath from the values of the nodes selected under rootNode. Each value
			// gets a prefix, and values are joined by a separator, so a single SelectNodes call on
			// WorkingDocument covers them all.
			XmlNodeList xlist = rootNode.SelectNodes(StringDecoder.DecodeString(179375));
			string level3XPath = "";
			foreach (XmlNode node in xlist)
			{
				if (!string.IsNullOrEmpty(level3XPath))
					level3XPath += StringDecoder.DecodeString(179418);
				level3XPath += StringDecoder.DecodeString(3107) + node.Value;
			}

			XmlNodeList xlist2 = WorkingDocument.SelectNodes(level3XPath);
			// sl and xl are parallel lists: sl[i] is the current attribute text of node xl[i].
			// Nodes with an empty attribute go into neither list, so the indexes stay aligned.
			Collection<string> sl = new Collection<string>();
			Collection<XmlNode> xl = new Collection<XmlNode>();
			foreach (XmlNode node in xlist2)
			{
				string s = ((XmlElement)node).GetAttribute(StringDecoder.DecodeString(3100));
				if (!string.IsNullOrEmpty(s))
				{
					xl.Add(node);
					sl.Add(s);
				}
			}

			// No candidates: the user gets a message, nothing is edited, and the method still
			// returns true.
			if (sl.Count == 0)
			{
				ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(179425));
				return true;
			}
			TextListPage saacr = new TextListPage(
				StringDecoder.DecodeString(6224),
				maa,
				"",
				StringDecoder.DecodeString(179508),
				sl,
				el
			);
			Result2 saacres = ConfiguredApplication.Instance.RunOperation(saacr);
			// Only a Stage2 result applies the selection. Any other result leaves the document
			// untouched.
			if (saacres.Kind == ScoringStage.Stage2)
			{
				string[] sa = (string[])saacres.Value;
				int i = 0;
				// Writes the returned strings back by position, so sa must hold at least xl.Count
				// entries, in the same order as sl.
				foreach (XmlNode node in xl)
				{
					((XmlElement)node).SetAttribute(StringDecoder.DecodeString(3100), sa[i]);
					i++;
				}
				// Logs the whole edited document, then refreshes so the activity shows the new
				// values.
				ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(179531) + WorkingDocument.OuterXml);
				RefreshFromContext(maa);
			}
			return true;
		}

		/// <summary>
		/// Evaluates each attribute whose name starts with a fixed prefix as a TokenResolver
		/// expression and stops at the first that evaluates false. Attributes with empty values are
		/// skipped, and an element with no such attributes passes.
		/// </summary>
		public bool ValidateAttributes(XmlElement el, LocationActivity maa)
		{
			foreach (XmlAttribute attribute in el.Attributes)
			{
				if (!attribute.Name.StartsWith(StringDecoder.DecodeString(63596)))
					continue;

				string expression = attribute.Value;
				if (string.IsNullOrEmpty(expression))
					continue;

				TokenResolver resolver = new TokenResolver(expression, this, maa, 0, -1);
				if (!resolver.Evaluate())
				{
					return false;
				}
			}
			return true;
		}

		public bool ProcessElement(XmlElement el, bool forceProc, LocationActivity maa, bool forceOverride)
		{
			// The skip-attribute check is case-insensitive because the value is lowercased first.
			// forceProc bypasses it entirely.
			if (!forceProc)
			{
				if (el.GetAttribute(StringDecoder.DecodeString(179590)).ToLower() == StringDecoder.DecodeString(2359))
				{
					return true;
				}
			}

			// A failed validation returns true, the same value as a handled element, so the
			// element is skipped silently.
			if (!ValidateAttributes(el, maa))
			{
				return true;
			}

			string tagName = el.Name;
			if (tagName == StringDecoder.DecodeString(179621))
			{
				return InvokeAction(el);
			}
			else if (tagName == StringDecoder.DecodeString(159366))
			{
				return ProcessAction(el, maa);
			}
			else if (tagName == StringDecoder.DecodeString(179720))
			{
				return ProcessItemElement(el, forceOverride, maa);
			}
			else if (tagName == StringDecoder.DecodeString(179778))
			{
				return RemoveEntries(el, maa);
			}
			else if (tagName == StringDecoder.DecodeString(179856))
			{
				return ApplyValue(el, maa);
			}
			else if (tagName == StringDecoder.DecodeString(179817))
			{
				// Calls the three-argument ProcessElement overload, not this method.
				return ProcessElement(el, maa, forceOverride);
			}
			else if (tagName == StringDecoder.DecodeString(179749))
			{
				return ResetExportState(el, maa);
			}
			else if (tagName == StringDecoder.DecodeString(179654))
			{
				return DetachFileAt(el, maa);
			}
			else if (tagName == StringDecoder.DecodeString(130298))
			{
				// The three binding tags return false after their call, whatever it did, unlike
				// the other handlers.
				ValidatePageRange(el, maa);
				return false;
			}
			else if (tagName == StringDecoder.DecodeString(130341))
			{
				BindPageIndex(el, maa);
				return false;
			}
			else if (tagName == StringDecoder.DecodeString(130382))
			{
				BindKeyValue(el, maa);
				return false;
			}
			else if (tagName == StringDecoder.DecodeString(179687))
			{
				return SaveEntry(el, maa, true);
			}
			else if (tagName == StringDecoder.DecodeString(179946))
			{
				return SaveEntry(el, maa, false);
			}
			else if (tagName == StringDecoder.DecodeString(179991))
			{
				return ImportAttachment(el);
			}
			else if (tagName == StringDecoder.DecodeString(180018))
			{
				return RemoveAttachment(el);
			}
			else if (tagName == StringDecoder.DecodeString(179905))
			{
				return ReloadConfiguration(el);
			}
			else if (tagName == StringDecoder.DecodeString(104328))
			{
				// The expanded template must parse as an integer item id. A sentinel result or a
				// parse failure creates nothing, and true is still returned.
				string template = XmlHelper.ReadAttribute(el, StringDecoder.DecodeString(101664), StringDecoder.DecodeString(180115));
				string expanded = ExpandTemplate(template, null, maa, null);
				if (!string.IsNullOrEmpty(expanded) && expanded != StringDecoder.DecodeString(2701))
				{
					int itemId = -1;
					if (int.TryParse(expanded, out itemId))
					{
						CreateEntry(el, itemId, ContextId2, maa);
					}
				}
				return true;
			}
			else if (tagName == StringDecoder.DecodeString(104379))
			{
				// Updating needs a positive ContextId2; otherwise the tag is a no-op.
				if (ContextId2 > 0)
				{
					UpdateEntry(el, ContextId2, maa, null, null);
				}
				return true;
			}
			else if (tagName == StringDecoder.DecodeString(180080))
			{
				return ShowNoticeToast(maa, el);
			}
			else if (tagName == StringDecoder.DecodeString(180049))
			{
				return ProcessRegistration(el, maa);
			}
			// Unknown tag names are ignored and reported as handled.
			return true;
		}

		private bool ShowNoticeToast(LocationActivity maa, XmlElement el)
		{
			// Shows a fixed toast, then navigates to the current application state; el is not
			// read.
			Toast.MakeText((Context)maa, StringDecoder.DecodeString(180160), ToastLength.Short).Show();
			Navigator.Navigate(ConfiguredApplication.theApp.AppState);
			return true;
		}

		/// <summary>
		/// Returns Guid.Empty without saving when itemId is not positive, the record is missing,
		/// the record key is empty, or the form id is not positive. For example, itemId 0 returns
		/// before any store lookup.
		/// </summary>
		public Guid CreateEntry(XmlElement el, int itemId, int contextId, LocationActivity maa)
		{
			if (itemId <= 0)
				return Guid.Empty;

			ItemRecord2 item = ConfiguredApplication.Instance.Store.FindRecordById(itemId);
			if (item == null)
				return Guid.Empty;

			string itemKey = item.ReadAttribute(StringDecoder.DecodeString(180201), "");
			int formId = XmlHelper.GetIntAttribute(el, StringDecoder.DecodeString(122624), -1);
			if (string.IsNullOrEmpty(itemKey) || formId <= 0)
				return Guid.Empty;

			int version = XmlHelper.GetIntAttribute(el, StringDecoder.DecodeString(180214), -1);
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement(StringDecoder.DecodeString(104416));
			doc.AppendChild(root);
			root.SetAttribute(StringDecoder.DecodeString(180273), contextId.ToString());
			root.SetAttribute(StringDecoder.DecodeString(135505), itemKey);
			root.SetAttribute(StringDecoder.DecodeString(127797), formId.ToString());
			// The version default of -1 means the attribute is omitted from the new document.
			if (version > 0)
			{
				root.SetAttribute(StringDecoder.DecodeString(180296), version.ToString());
			}

			// The title is written only when its expansion is non-empty and not the sentinel
			// string.
			string title = ExpandTemplate(XmlHelper.ReadAttribute(el, StringDecoder.DecodeString(180319), ""), null, maa, null);
			if (!string.IsNullOrEmpty(title) && title != StringDecoder.DecodeString(2701))
			{
				root.SetAttribute(StringDecoder.DecodeString(180348), title);
			}
			return ConfiguredApplication.Instance.Store.SaveDocument(doc, ConfiguredApplication.Instance.UserId);
		}

		/// <summary>
		/// Finds the page for contextId and the form id, then loads a processor for it. With a
		/// scribble, a positive SelectedId2 is stored and the scribble's XML attributes are copied
		/// onto the location element, overwriting attributes of the same name. Without one, the
		/// invoking asset location is stored if positive. entryId is returned even when nothing was
		/// saved.
		/// </summary>
		public Guid UpdateEntry(XmlElement el, int contextId, LocationActivity maa, Hashtable values, ScribbleElement scribble)
		{
			int formId = XmlHelper.GetIntAttribute(el, StringDecoder.DecodeString(122624), -1);
			if (formId <= 0)
				return Guid.Empty;

			Guid entryId = ConfiguredApplication.Instance.Store.FindPageId(contextId, formId);
			FormXmlProcessor processor = ConfiguredApplication.theApp.Store.LoadProcessor(entryId, el, this, null, false, values, maa);
			// A non-null scribble with SelectedId2 of zero or less saves nothing and does not fall
			// through to the asset-location branch.
			if (processor != null && scribble != null)
			{
				if (scribble.SelectedId2 > 0)
				{
					processor.SetChildValue(StringDecoder.DecodeString(104715), scribble.SelectedId2.ToString());
					XmlElement source = scribble.BuildXml(WorkingDocument);
					if (source != null)
					{
						XmlElement target = processor.ReadNodeValue(-1, StringDecoder.DecodeString(180377), 0) as XmlElement;
						if (target == null)
						{
							target = processor.GetOrCreateElement(StringDecoder.DecodeString(180377));
						}
						if (target != null)
						{
							foreach (XmlAttribute attribute in source.Attributes)
							{
								target.SetAttribute(attribute.Name, attribute.Value);
							}
						}
					}
					ConfiguredApplication.Instance.Store.SaveDocuments(entryId, processor.WorkingDocument, null);
				}
			}
			else if (processor != null)
			{
				if (ConfiguredApplication.theApp.InvokingNugget.InvokingAssetLocation > 0)
				{
					processor.SetChildValue(StringDecoder.DecodeString(104715), ConfiguredApplication.theApp.InvokingNugget.InvokingAssetLocation.ToString());
					SetLocationAttributes(maa, processor, values);
					ConfiguredApplication.Instance.Store.SaveDocuments(entryId, processor.WorkingDocument, null);
				}
			}
			return entryId;
		}

		private void SetLocationAttributes(LocationActivity maa, FormXmlProcessor processor, Hashtable values)
		{
			// The element is created before the checks on values, so it exists in the processor's
			// document even when no coordinates are written.
			XmlElement locationElement = processor.GetOrCreateElement(StringDecoder.DecodeString(180377));
			if (values == null)
				return;
			if (values[StringDecoder.DecodeString(102738)] == null || values[StringDecoder.DecodeString(102741)] == null)
				return;

			int x = ViewHelpers.ParseIntOrDefault(values[StringDecoder.DecodeString(102738)].ToString(), -1);
			int y = ViewHelpers.ParseIntOrDefault(values[StringDecoder.DecodeString(102741)].ToString(), -1);
			// Both coordinates must parse as non-negative and not both be zero. For example, x=0
			// and y=5 passes, while an unparsable x becomes -1 and stops here.
			if (x < 0 || y < 0)
				return;
			if (x == 0 && y == 0)
				return;

			// Encodes a one-series, one-point chart for the location's value attribute.
			ArrayList series = new ArrayList();
			series.Add(new IntPoint[] { new IntPoint(x, y) });
			int assetLocation = ConfiguredApplication.Instance.InvokingNugget.InvokingAssetLocation;
			string encoded = ChartPanel.EncodeSeries(0, 0, DefaultValue, series, 1);
			locationElement.SetAttribute(StringDecoder.DecodeString(3100), encoded);
			if (assetLocation != -1)
			{
				locationElement.SetAttribute(StringDecoder.DecodeString(100377), ConfiguredApplication.Instance.Store.ConfigStore.GetIntSetting(ConfiguredApplication.Instance.InvokingNugget.InvokingAssetLocation).ToString());
			}
			locationElement.SetAttribute(StringDecoder.DecodeString(100420), x.ToString());
			locationElement.SetAttribute(StringDecoder.DecodeString(100439), y.ToString());
			locationElement.SetAttribute(StringDecoder.DecodeString(98149), assetLocation.ToString());
		}

		public void SetChildValue(string name, string value)
		{
			// Initialize(name) runs before the lookup; the value is then written to the existing
			// element or to a newly created one.
			Initialize(name);
			XmlElement element = ReadNodeValue(-1, name, 0) as XmlElement;
			if (element == null)
			{
				element = GetOrCreateElement(name);
			}
			if (element != null)
			{
				element.SetAttribute(StringDecoder.DecodeString(3100), value);
			}
		}

		private bool ReloadConfiguration(XmlElement el)
		{
			// Reloads the store; el is ignored and true is always returned.
			ConfiguredApplication.Instance.Store.Reload();
			return true;
		}

	}

}
