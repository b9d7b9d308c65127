/*
 * Shows one record from the application's sub-document activation flow as a screen with a
 * child-item list, a page button and a row of action buttons. InitializeInstanceFields reads the
 * page id and current record from that flow. It then builds a tab bar with one form section and
 * binds XML config elements to its nodes. Next it creates the page button and the list, and
 * finally runs SetPageButtonImageAndText. That method turns the record's validation state into
 * flags, and SetMMIConfig uses them to show or hide each button through the ShowButton overloads.
 * Item clicks, confirm and save each store a TypedResult in Preferences and finish the activity,
 * and many of the handlers read the shared record in m_contextInformation.
 */
using System;
using System.Collections;
using System.Text;
using System.Xml;
using Android.Content;
using Android.Views;
using Android.Widget;
using App.Configuration;
using Storage;

namespace App
{
	[Android.App.Activity(ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Locale)]
	public class SubDocumentActivity : LocationActivity, IRefreshable
	{
		/// <summary>
		/// Page id from the activation flow; used to generate a fallback data source id and to save
		/// the page when request code 6 or 7 comes back.
		/// </summary>
		private System.Guid m_filterCode;
		private ItemListPage m_LC;
		/// <summary>
		/// The record being shown, exposed as Document; it must be set before the id lookup and the
		/// status pass, which both read it.
		/// </summary>
		private FormXmlProcessor m_contextInformation;
		/// <summary>
		/// Kept so SetPageButtonImageAndText can rewrite both its configured dataSource and its
		/// displayed text after every status change.
		/// </summary>
		private XmlBackedView m_pageButton;
		private ControlNode m_menuNode;
		private System.Collections.Hashtable m_theLookupList;

		/// <summary>
		/// Builds the screen at once from the activation flow instead of waiting for OnCreate.
		/// </summary>
		public SubDocumentActivity(string xmlFileName)
			: base(xmlFileName)
		{
			InitializeInstanceFields();
		}


		/// <summary>
		/// PreserveAttribute keeps this constructor from being stripped by the Xamarin linker so
		/// Android can create the activity; setup then happens in OnCreate.
		/// </summary>
		[Android.Runtime.PreserveAttribute()]
		public SubDocumentActivity()
		{
		}



		public FormXmlProcessor Document
		{
			get
			{
				return m_contextInformation;
			}
		}

		/// <summary>
		/// Order matters: m_pageButton and m_LC must exist before SetPageButtonImageAndText runs,
		/// because it writes the page button and ShowButton reads the list view.
		/// </summary>
		private void InitializeInstanceFields()
		{
			ActivationFlow subDocHandler = nornedex.General.Forms.ConfiguredApplication.theApp.MultiplicityHandler.SubDocMultiplicityHandler;
			m_filterCode = subDocHandler.PageId;
			m_contextInformation = subDocHandler.CurrentRecord;
			ContentHost = CreateTabBar();
			FormSection section = Bridge.AddChild((Android.Views.View)ContentHost, (System.Xml.XmlElement)null);
			ControlNode headerNode = section.AddChild(MenuItem2.Settings);
			string subDocID = "";
			string idAttribute = StringDecoder.DecodeString(159290);
			System.Xml.XmlElement control2 = ConfigSource.Document.SelectSingleNode("/array/control") as System.Xml.XmlElement;
			// With a positive ContextId2 the attribute name plus "Id" is tried first; if that is
			// missing or empty the plain attribute is read, so ContextId2 = 0 goes straight to the
			// plain one.
			if (m_contextInformation.ContextId2 > 0)
			{
				subDocID = XmlHelper.ReadAttribute(control2, idAttribute + "Id", "");
			}
			if (string.IsNullOrEmpty(subDocID))
			{
				subDocID = XmlHelper.ReadAttribute(control2, idAttribute, "");
			}
			string contextBindingDatasource = null;
			// A configured id is expanded as a template against the record; with none, an id is
			// generated from the page id instead.
			if (!string.IsNullOrEmpty(subDocID))
			{
				contextBindingDatasource = m_contextInformation.ExpandTemplate(subDocID, null, this, null);
			}
			else
			{
				contextBindingDatasource = App.Store.GenerateGuid(m_filterCode);
			}
			// The header binding writes its data source into filterValue4Guid, with fromAttribute
			// "#" and the tmp context.
			XmlElement contextBinding = GetConfigElement("contextBinding");
			contextBinding.SetAttribute("dataSource", contextBindingDatasource);
			contextBinding.SetAttribute("toAttribute", "filterValue4Guid");
			contextBinding.SetAttribute("fromAttribute", "#");
			contextBinding.SetAttribute("context", "tmp");
			headerNode.AddInputElement(contextBinding);
			ControlNode formatNode = section.AddChild(MenuItem2.Format);
			XmlElement settingElement = (XmlElement)m_contextInformation.Configuration.SelectSingleNode(StringDecoder.DecodeString(114855));
			XmlElement titleElement = GetConfigElement(StringDecoder.DecodeString(153820));
			// The title source comes from the record's configuration setting element, with an
			// empty string as default, resolved through AppSettingValue.
			titleElement.SetAttribute("dataSource", XmlHelper.GetAttributeText(settingElement, StringDecoder.DecodeString(73249), "", nornedex.General.Forms.ConfiguredApplication.Instance.AppSettingValue));
			titleElement.SetAttribute("toAttribute", "filterValue4Guid");
			formatNode.AddInputElement(titleElement);
			XmlElement buttonElement = GetConfigElement(StringDecoder.DecodeString(159353));
			buttonElement.SetAttribute("dataSource", StringDecoder.DecodeString(3964));
			buttonElement.SetAttribute("fromAttribute", "#");
			m_pageButton = formatNode.AddInputElement(buttonElement);
			m_menuNode = section.AddChild(MenuItem2.Settings);
			m_LC = formatNode.AddMenuElement(ConfigSource.SelectElement(StringDecoder.DecodeString(122635)), m_contextInformation, new System.EventHandler<AdapterView.ItemClickEventArgs>(OnItemClick), new ItemChangedHandler(OnSelectionChanged));
			// Passing true makes this first status pass also call Initialize with the blue color
			// scheme; later refreshes use the overload without it.
			SetPageButtonImageAndText(true);
		}

		protected override void OnCreate(Android.OS.Bundle bundle)
		{
			base.OnCreate(bundle);
			// SetupLayout gets the intent parameters as a hook for subclasses after base.OnCreate
			// and before the screen is built.
			SetupLayout(ViewHelpers.GetIntentParameters(this));
			InitializeInstanceFields();
		}

		protected virtual void SetupLayout(System.Collections.Hashtable stateBundle)
		{

		}

		protected void OnItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			// ShowProgress guards against a second tap while finishing; it is reset only for a
			// negative position, because a valid one finishes the activity.
			if (ShowProgress)
			{
				return;
			}
			ShowProgress = true;
			int position = e.Position;
			m_LC.listView.SelectedPosition = position;
			((AbsListView)m_LC.listView).InvalidateViews();
			if (position >= 0)
			{
				// The position is passed to the constructor and also stored as Value, with Stage2
				// as Kind; tapping the third row returns 2.
				Preferences = new TypedResult(PaymentStatus.Paid, position);
				Preferences.Kind = ScoringStage.Stage2;
				Preferences.Value = position;
				ViewHelpers.FinishActivity(this);
				return;
			}
			ShowProgress = false;
		}

		public void ShowConfirmDialog(object sender, EventArgs e)
		{
			nornedex.General.Forms.ConfiguredApplication.ShowMessage(nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(2131427398), base.Caption, DialogTheme.YesNo, DialogKind.Question, DialogOptions.DefaultButton2, new System.EventHandler<DialogClickEventArgs>(OnConfirmClick));
		}

		public void OnConfirmClick(object sender, Android.Content.DialogClickEventArgs arg_1)
		{
			// Only the positive button acts: the document state is updated with false and
			// DisplayMode2.All, a Refunded result is set and the activity finishes.
			if (arg_1.Which == ((int)Android.Content.DialogButtonType.Positive))
			{
				string msg = "ReadonlyList.HandleSwipeLeft: was cancelled at SUBDOC" + (GetType())?.ToString();
				if (m_contextInformation != null)
				{
					if (m_contextInformation.WorkingDocument != null)
					{
						msg = msg + "\n\r" + m_contextInformation.WorkingDocument.OuterXml;
						msg = msg + "\n\r" + m_contextInformation.Configuration.Index.ToString() + " " + m_contextInformation.Configuration.FormName;
					}
				}
				App.Store.UpdateDocumentState(m_contextInformation.ContextId, false, DisplayMode2.All);
				Preferences = new TypedResult(PaymentStatus.Refunded);
				ViewHelpers.FinishActivity(this);
			}
		}



		public int ItemCount
		{
			get
			{
				return m_contextInformation.ChildCount;
			}
		}

		private void SetPageButtonImageAndText()
		{
			SetPageButtonImageAndText(false);
		}

		/// <summary>
		/// If ValidateAll fails, the error text is used and isError is set. Otherwise IsEnabled3
		/// picks one text. Failing that, a Valid status picks another, Empty or Invalid picks a
		/// third and sets isMmi, and any other status leaves the text empty.
		/// </summary>
		private void SetPageButtonImageAndText(bool logUsageInteraction)
		{
			string text = "";

			bool isMmi = false;
			bool isError = false;
			if (m_contextInformation.ValidateAll())
			{
				if (m_contextInformation.IsEnabled3)
				{
					text = nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(2131427427);
				}
				else
				{
					FormXmlProcessor.SectionStatus state = m_contextInformation.GetStatus();
					if (state != FormXmlProcessor.SectionStatus.Valid)
					{
						if (((state == FormXmlProcessor.SectionStatus.Empty) || (state == FormXmlProcessor.SectionStatus.Invalid)))
						{
							text = nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(2131427392);
							isMmi = true;
						}
					}
					else
					{
						text = nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(2131427393);
					}
				}
			}
			else
			{
				text = nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(2131427457);
				isError = true;
			}
			// Assumes InitializeInstanceFields already added the section as the bridge's first
			// child.
			FormSection section = (FormSection)Bridge.Children[0];
			if (logUsageInteraction)
			{
				Initialize(nornedex.General.Forms.ConfiguredApplication.Instance, ColorScheme.Blue);
			}
			SetMMIConfig(isMmi, isError, m_contextInformation.HasEntries);
			if (Request != null)
			{
				Request.LayoutButtons();
			}
			// Both the stored dataSource and the native TextView get the new text, so the
			// configuration and the display stay in step.
			m_pageButton.ReplaceSuffixedAttribute("dataSource", text, nornedex.General.Forms.ConfiguredApplication.Instance.AppSettingValue);
			((TextView)m_pageButton.NativeView).Text = text;
			section.Arrange();
			section.Refresh();
		}

		protected override bool UsesNavigationDrawer
		{
			get
			{
				return false;
			}
		}

		protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);
			HandleActivityResult(requestCode, nornedex.General.Forms.ConfiguredApplication.Instance.Callback);
		}

		private void HandleActivityResult(int requestCode, Result2 result)
		{
			// Only request codes 6 and 7 save the page under m_filterCode; other codes do nothing
			// here.
			if (requestCode == 6 || requestCode == 7)
			{
				nornedex.General.Forms.ConfiguredApplication.theApp.SaveDocument(m_filterCode, this);
			}
		}

		private void ShowButton(bool visible, XmlNode node, EventHandler handler)
		{
			// The label comes from the node's dataSource attribute, and the node itself is passed
			// on so it stays attached to the button.
			string text = XmlHelper.GetAttributeText((XmlElement)node, "dataSource", "", nornedex.General.Forms.ConfiguredApplication.Instance.AppSettingValue);
			ShowButton(visible, text, handler, node);
		}

		private void ShowButton(bool visible, string text, EventHandler handler)
		{
			ShowButton(visible, text, handler, null);
		}

		/// <summary>
		/// Showing adds the button through Request when present, otherwise through RegisterEvent;
		/// hiding only removes it when Request exists. Every ButtonEx at or after the list view is
		/// then moved to the list's index. For example, [list, A, B] becomes [B, A, list], so
		/// buttons end up above the list in reverse order.
		/// </summary>
		private void ShowButton(bool visible, string text, EventHandler handler, XmlNode node)
		{
			if (visible)
			{
				if (Request == null)
				{
					RegisterEvent(text, handler, node, null, SwitchState.Off);
				}
				else
				{
					Request.AddButton(text, handler, node, SwitchState.Off);
				}
				int listIndex = -1;
				View listView = m_LC.listView;
				if (listView != null)
				{
					ViewGroup container = (ViewGroup)ContentContainer.GetChildAt(0);
					int count = container.ChildCount;
					for (int i = 0; i < count; i++)
					{
						if (container.GetChildAt(i) == listView)
						{
							listIndex = i;
							break;
						}
					}
					for (int j = listIndex; j < count; j++)
					{
						View child = container.GetChildAt(j);
						if (child is nornedex.Android.UI.ButtonEx)
						{
							container.RemoveView(child);
							container.AddView(child, listIndex);
							container.RequestLayout();
						}
					}
				}
			}
			else if (Request != null)
			{
				Request.RemoveButton(text);
			}
			ContentContainer.RequestLayout();
		}

		/// <summary>
		/// Each ShowButton call hides its button when its flag is false. isMmi chooses whether the
		/// confirm button follows IsVisible or IsDefault, and it also drives the action and save
		/// buttons. isError drives reload and hasEntries drives the entries button. The settings
		/// button shows only when more than one setting node exists.
		/// </summary>
		private void SetMMIConfig(bool isMmi, bool isError, bool hasEntries)
		{
			if (isMmi)
			{
				ShowButton(m_contextInformation.IsVisible, nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(2131427418), new EventHandler(ShowConfirmDialog));
			}
			else
			{
				ShowButton(m_contextInformation.IsDefault, nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(2131427418), new EventHandler(ShowConfirmDialog));
			}
			// Only nodes with the matching element name get an action button, and each keeps its
			// node for OnActionButtonClick.
			foreach (XmlNode actionNode in m_contextInformation.Configuration.SelectNodes(StringDecoder.DecodeString(104113)))
			{
				if (actionNode.Name == StringDecoder.DecodeString(159366))
				{
					ShowButton(isMmi, actionNode, new EventHandler(OnActionButtonClick));
				}
			}
			ShowButton(isMmi, nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(2131427495), new EventHandler(OnSaveClick));
			ShowButton(isError, nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(2131427508), new EventHandler(OnReloadEntries));
			ShowButton(hasEntries, nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(2131427507), new EventHandler(OnShowEntriesClick));
			ShowButton((m_contextInformation.Configuration.SelectNodes(SchemaConstants.SettingText01).Count > 1), StringDecoder.DecodeString(159389), new EventHandler(OnShowSettingsClick));
		}

		private void OnReloadEntries(object sender, EventArgs e)
		{
			m_contextInformation.ReloadEntries();
		}

		private void OnShowEntriesClick(object sender, EventArgs e)
		{
			nornedex.General.Forms.ConfiguredApplication.ShowMessage(m_contextInformation.ReadChildren().Serialize());
		}

		private void OnShowSettingsClick(object sender, EventArgs e)
		{
			StringBuilder builder = new StringBuilder();
			// Each setting's text goes on its own line, followed by one prefixed line per matching
			// child element, and the whole text is shown in one message.
			foreach (XmlNode settingNode in m_contextInformation.Configuration.SelectNodes(SchemaConstants.SettingText01))
			{
				string settingText = XmlHelper.GetAttributeText((XmlElement)settingNode, StringDecoder.DecodeString(73249), "", nornedex.General.Forms.ConfiguredApplication.Instance.AppSettingValue);
				builder.AppendLine(settingText);
				foreach (XmlElement childElement in settingNode.SelectNodes(StringDecoder.DecodeString(159410)))
				{
					builder.AppendLine(StringDecoder.DecodeString(120913) + XmlHelper.GetAttributeText(childElement, StringDecoder.DecodeString(73249), "", nornedex.General.Forms.ConfiguredApplication.Instance.AppSettingValue));
				}
			}
			nornedex.General.Forms.ConfiguredApplication.ShowMessage(builder.ToString());
		}

		private void OnActionButtonClick(object sender, EventArgs e)
		{
			View view = sender as View;
			if (view != null)
			{
				// The action element is looked up in Request.tags by view; with no Request or no
				// tag map nothing is processed.
				XmlElement actionElement = GetTag(view) as XmlElement;
				if (actionElement != null)
				{
					m_contextInformation.ProcessElement(actionElement, true, this, false);
				}
			}
		}

		private object GetTag(View view)
		{
			if (Request != null && Request.tags != null)
			{
				return Request.tags[view];
			}
			return null;
		}

		protected void OnSelectionChanged(object sender, SelectionEventArgs e)
		{
			ItemGroup item = e.Item;
		}

		private void OnSaveClick(object sender, EventArgs e)
		{
			// The activity finishes, with a Failed result stored, only when TrySave succeeds;
			// otherwise the screen stays open.
			if (m_contextInformation.TrySave(true, this))
			{
				Preferences = new TypedResult(PaymentStatus.Failed);
				ViewHelpers.FinishActivity(this);
			}
		}

		void IRefreshable.Refresh()
		{
			// Reports this activity to the activation flow only while that flow still exists.
			if (nornedex.General.Forms.ConfiguredApplication.theApp.MultiplicityHandler.SubDocMultiplicityHandler != null)
			{
				ViewHelpers.LogInfo(StringDecoder.DecodeString(159419));
				nornedex.General.Forms.ConfiguredApplication.theApp.MultiplicityHandler.SubDocMultiplicityHandler.SetOutcome(this);
			}
		}
	}
}
