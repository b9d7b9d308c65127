/*
 * Reads values out of the activity's form tree and drives how the activity ends. Field lookup
 * walks Bridge's sections, then each section's controls, then each control's tab nodes, matching
 * by level, name and position, and the typed readers (string, int, Guid, decimal) sit on that
 * lookup and return sentinel values when nothing matches. Exits go through ConfirmExit, which
 * saves scribble images, may ask a yes/no question and ends in Proceed, which marks
 * Preferences.Kind, releases resources and finishes as canceled. Preferences is the shared result
 * object that RunIntent returns and several methods overwrite.
 */
using System;
using System.Data;
using System.Text;
using System.Xml;
using System.Data.Common;
using nornedex.General;
using nornedex.General.Forms;
using nornedex.General.Utilities;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.OS;
using Android.Views;
using Annotation;

namespace App
{
	public partial class LocationActivity : ActivityBase, ILocationListener
	{
		/// <summary>
		/// Reads the field text via the one-argument ReadString and parses it unless it starts with
		/// the decoded prefix that ReadGuid requires; a missing field or prefixed text gives -1,
		/// and non-numeric text makes int.Parse throw.
		/// </summary>
		public int ParseInt(string attrname)
		{
			string attrval = this.ReadString(attrname);
			if (attrval != null)
			{
			   if (!attrval.StartsWith(StringDecoder.DecodeString(69831)))
			   {
			      return int.Parse(attrval);
			   }
			}
			return -1;
		}

		/// <summary>
		/// The complement of ParseInt: only text starting with that same prefix reaches the Guid
		/// constructor, which throws on a malformed value; everything else yields Guid.Empty.
		/// </summary>
		public Guid ReadGuid(string attrname)
		{
			string attrval = this.ReadString(attrname);
			if (attrval != null)
			{
			   if (attrval.StartsWith(StringDecoder.DecodeString(69831)))
			   {
			      return new Guid(attrval);
			   }
			}
			return Guid.Empty;
		}
		 
		/// <summary>
		/// Looks up instance 0 at level -1; the cast throws if the found node is not an
		/// UploadFieldBase, and null comes back when no node has the name.
		/// </summary>
		public string ReadString(string attrname)
		{
			UploadFieldBase field = (UploadFieldBase)this.FindField(attrname);
			if (field != null)
			{
				return field.GetValue();
			}
			return null;
		}
      
		/// <summary>
		/// Shortcut for instance 0 at level -1, so it returns the field's Index or -1.
		/// </summary>
		public int ReadInt(string attrname)
		{
			return this.ReadInt(attrname, 0, -1);
		}

		/// <summary>
		/// Passes occ -1, so the occurrence branch in the full overload is never taken from here.
		/// </summary>
		public string ReadString(string pagename, int pageinst, int level)
		{
			return this.ReadString(pagename, pageinst, level, -1);
		}

		/// <summary>
		/// The name can hold colon-separated parts: field name, selector (a decoded default when
		/// absent) and, from three parts on, an attribute read from the node the selector picks;
		/// "A:B:C" finds field A, selects B in its XML and returns attribute C. Returns null when
		/// the field or selected node is missing.
		/// </summary>
		public string ReadString(string pagename, int pageinst, int level, int occ)
		{
         string[] attrParts = pagename.Split(':');
         string actualAttrName = attrParts[0];
         string selector = StringDecoder.DecodeString(3100);
         if (attrParts.Length > 1)
         {
            selector = attrParts[1];
         }
         UploadFieldBase dv = (UploadFieldBase) this.FindField(actualAttrName, pageinst, level);
			if (dv != null)
			{
            // The field's state is serialized into an element on the config document, and every
            // selector form below queries this element.
            XmlElement xe = dv.BuildXml(this.ConfigSource.Document);

            if (attrParts.Length > 2)
            {
               XmlElement xeSel = xe.SelectSingleNode(selector) as XmlElement;
               if (xeSel != null)
               {
                  return xeSel.GetAttribute(attrParts[2]);
               }
            }
            else
            {
               // One decoded selector returns the count of selected rows, or an empty string for
               // fields that are not option groups.
               if (selector == StringDecoder.DecodeString(147876))
               {
                  OptionGroupControl rlf = dv as OptionGroupControl;
                  if (rlf != null)
                  {
                     return rlf.CountSelectedRows().ToString();
                  }
                  else
                  {
                     return "";
                  }
               }
               else if (selector.StartsWith(StringDecoder.DecodeString(147895)))
               {
                  if (xe != null)
                  {
                     // The column name is the selector minus its prefix, with another decoded
                     // string removed. Values from every row node are joined with ValueSeparator,
                     // which also leads and trails, so rows x and y give
                     // separator+x+separator+y+separator; an empty column name falls through to
                     // null.
                     string columnName = selector.Substring(StringDecoder.DecodeString(147895).Length).Replace(StringDecoder.DecodeString(66379), "");
                     if (!string.IsNullOrEmpty(columnName))
                     {
                        StringBuilder sb = new StringBuilder(ConditionBase.ValueSeparator);
                        foreach (XmlElement rowXe in xe.SelectNodes(StringDecoder.DecodeString(63472)))
                        {
                           sb.Append(rowXe.GetAttribute(columnName) + ConditionBase.ValueSeparator);
                        }
                        return sb.ToString();
                     }
                  }
               }
               else
               {
                  // An attribute on the element itself wins over any occurrence lookup.
                  if (xe.HasAttribute(selector))
                  {
                     return xe.GetAttribute(selector);
                  }
                  else if (occ != -1)
                  {
                     // occ is zero-based while the format receives occ + 1, so occ 0 selects
                     // position 1; no matching node falls through to null.
                     XmlElement occ_xe = (XmlElement) xe.SelectSingleNode(string.Format(StringDecoder.DecodeString(147908), occ + 1));
                     if (occ_xe != null)
                     {
                        return occ_xe.GetAttribute(selector);
                     }
                  }
                  else
                  {
                     // Reached only when the attribute is absent, so GetAttribute returns an empty
                     // string here rather than null.
                     return xe.GetAttribute(selector);
                  }
               }
            }
         }
			return null; 
		}
		
		public int ReadInt(string pagename, int pageinst, int level)
		{
			IIndexed attrval = this.FindField(pagename, pageinst, level) as IIndexed; 
			if (attrval != null)
			{
			    return attrval.Index;
			}
			return -1;
		}

		/// <summary>
		/// decimal.MinusOne marks not found, which cannot be told apart from a real amount of -1.
		/// </summary>
		public decimal ReadDecimal(string pagename, int pageinst, int level)
		{
			IAmountHolder attrval = this.FindField(pagename, pageinst, level) as IAmountHolder; 
			if (attrval != null)
			{
			    return attrval.Amount;
			}
			return decimal.MinusOne;
		}
		
		public TabNode FindField(string pagename)
		{
			return this.FindField(pagename, 0, -1);
		}

		/// <summary>
		/// Only sections whose Level equals level are searched; a node matches when its name equals
		/// pagename and CountPreviousSiblings equals pageinst, and the first match in traversal
		/// order wins.
		/// </summary>
		public TabNode FindField(string pagename, int pageinst, int level)
		{
			foreach (FormSection section in this.Bridge.Children)
			{
				if (section.Level == level)
				{
					foreach (ControlNode control in section.Children)
					{
					   foreach (TabNode node in control.Children)
					   {
					      if (node.Name == pagename)
					      {
					         if (node.CountPreviousSiblings() == pageinst)
					         {
					            return node;
					         }
					      }
					   }
					}
				}
			}
			return null;
		}
		 
		/// <summary>
		/// Same traversal as FindField, but counts every name match regardless of sibling position.
		/// </summary>
		public int CountFields(string pagename, int level)
		{
			int counter = 0;
			foreach (FormSection section in this.Bridge.Children)
			{
				if (section.Level == level)
				{
					foreach (ControlNode control in section.Children)
					{
					   foreach (TabNode node in control.Children)
					   {
					      if (node.Name == pagename)
					      {
					         counter++;
					      }
					   }
					}
				}
			}
			return counter;
		}
		
        public ControlNode FindGroup(string groupname)
        {
            return this.FindGroup(groupname, 0, -1);
        }
         
        /// <summary>
        /// Stops one level above FindField, matching controls by name and FindSiblingIndex.
        /// </summary>
        public ControlNode FindGroup(string groupname, int pageinst, int level)
		{
			foreach (FormSection section in this.Bridge.Children)
			{
				if (section.Level == level)
				{
					foreach (ControlNode control in section.Children)
					{
					   if (control.Name == groupname)
					   {
					      if (control.FindSiblingIndex() == pageinst)
					      {
					         return control;
					      }
					   }
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Preferences must already exist, since Kind is set before launch. StartActivityForResult
		/// returns at once, so the caller gets the state at launch; on an exception the error is
		/// logged to the data directory and Preferences is replaced by a Result2 wrapping it.
		/// </summary>
		public virtual Result2 RunIntent(LocationActivity requestor)
		{
			this.hostActivity = requestor;
			this.Preferences.Kind = ScoringStage.Stage0; 
			try
			{
				this.StartActivityForResult(this.Intent, 0);
			}
			catch (Exception ex)
			{
				Misc.LogException(ConfiguredApplication.Instance.DataDirectory, ex);
				this.Preferences = new Result2(ex);
			}
		   return this.Preferences;
		}

		public string GetString2(string simpleurl) 
		{
			return this.ConfigSource.GetInnerXml(simpleurl);
		}
		
      public XmlNodeList GetNodes(string simpleurl) 
      {
         return this.ConfigSource.GetNodes(simpleurl);
      }
      
		/// <summary>
		/// Adapter is created in Initialize, so this needs Initialize to have run first.
		/// </summary>
		public void SubscribeEvent(string name, EventHandler eventhandler)
		{
			this.Adapter.AddLabeledItem(name, eventhandler);
		}

		public void Initialize(ConfiguredApplication ca)
		{
			this.Initialize(ca, ColorScheme.Dark);
		}

		/// <summary>
		/// The one-argument overload supplies ColorScheme.Dark; effectiveActivity is taken from the
		/// new HomeScreen's Menu.
		/// </summary>
		public void Initialize(ConfiguredApplication ca, ColorScheme scheme)
		{
			this.Adapter = new HomeScreen(this, scheme);
			this.effectiveActivity = this.Adapter.Menu;
		}

		private void OnCustomEvent(object sender, HandlerEventArgs e)
		{
		}
		 
		/// <summary>
		/// Finishes without touching Preferences, unlike Proceed.
		/// </summary>
		public virtual void OnCancelled(object sender, EventArgs e)
		{
			ViewHelpers.FinishActivity(this);
		}
		 
		public virtual void OnCompleted(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Stage1 is the value IsSubDocMode reads as true. Document activities release everything
		/// owned by their context id, tab activities store -1 under KeyImport, then secondary
		/// documents are cleared and the activity finishes as canceled.
		/// </summary>
		public void Proceed()
		{
			this.Preferences.Kind = ScoringStage.Stage1;
			this.Preferences.Value = null;
			if (this is XmlDocumentActivity)
			{
				ConfiguredApplication.Instance.ReleaseByOwner((this as XmlDocumentActivity).HandlerContext.ContextId);
			}
			if (this is LocationTabActivity)
			{
				ConfiguredApplication.theApp.Store.SetIntValue(ConfiguredApplication.theApp.KeyImport, -1);
			}
			ConfiguredApplication.theApp.ClearSecondaryDocuments();
			ViewHelpers.FinishCanceled(this);
		}
		 
		/// <summary>
		/// With no Preferences, true only when a sub-document handler exists in the Abandoned
		/// state; otherwise true exactly when Kind is Stage1.
		/// </summary>
		protected bool IsSubDocMode
		{
			get
			{
				if (this.Preferences == null)
				{
					if (ConfiguredApplication.theApp.MultiplicityHandler != null)
					{
						if (ConfiguredApplication.theApp.MultiplicityHandler.SubDocMultiplicityHandler != null)
						{
							if (ConfiguredApplication.theApp.MultiplicityHandler.SubDocMultiplicityHandler.State == ActivationFlow.ActivationState.Abandoned)
							{
								return true;
							}
						}
					}
					return false;
				}
				return this.Preferences.Kind == ScoringStage.Stage1;
			}
		}
		
		/// <summary>
		/// Scribble images are saved first so they persist on every path. Document activities are
		/// asked to confirm unless the sub-document handler is in Tier5 mode, which proceeds
		/// directly; TabbedActivity2 gets only the final question, and any other activity proceeds
		/// at once.
		/// </summary>
		public virtual void ConfirmExit(object sender, EventArgs e, EventHandler<DialogClickEventArgs> input_subdoc_handler)
		{
			this.ApplyPendingChanges();
			if (this is XmlDocumentActivity)
			{
				if (ConfiguredApplication.theApp.MultiplicityHandler == null || (ConfiguredApplication.theApp.MultiplicityHandler.SubDocMultiplicityHandler == null || ConfiguredApplication.theApp.MultiplicityHandler.SubDocMultiplicityHandler.Mode != Tier.Tier5))
				{
					string basemsg = "";
					int deletedsubdocs = ConfiguredApplication.Instance.Store.CountDeletedRecords();
					// The count is inserted only when it is not 1; a single record uses its own
					// resource string instead of a number.
					if (deletedsubdocs > 0)
					{
						basemsg = ConfiguredApplication.Instance.GetResourceString(2131427443);
						if (deletedsubdocs != 1)
						{
							basemsg += deletedsubdocs.ToString() + ConfiguredApplication.Instance.GetResourceString(2131427582);
						}
						else
						{ 
							basemsg += ConfiguredApplication.Instance.GetResourceString(2131427581);
						}
						basemsg += ConfiguredApplication.Instance.GetResourceString(2131427584);
					}
				    basemsg += ConfiguredApplication.Instance.GetResourceString(2131427397);
					ConfiguredApplication.ShowMessage(basemsg, base.Caption, DialogTheme.YesNo, DialogKind.Question, DialogOptions.DefaultButton2, new EventHandler<DialogClickEventArgs>(this.OnDialogConfirmed), input_subdoc_handler);
					return;
				}
				else
				{
					this.Proceed();
					return;
				}
			}
			if (this is TabbedActivity2)
			{
				ConfiguredApplication.ShowMessage(ConfiguredApplication.Instance.GetResourceString(2131427397), base.Caption, DialogTheme.YesNo, DialogKind.Question, DialogOptions.DefaultButton2, new EventHandler<DialogClickEventArgs>(this.OnDialogConfirmed));
				return;
			}
			this.Proceed();
		}

		/// <summary>
		/// Unlike FindField this visits sections at every level; nothing happens when Bridge is
		/// null.
		/// </summary>
		protected void ApplyPendingChanges()
		{
			if (this.Bridge != null)
			{
				foreach (FormSection section in this.Bridge.Children)
				{
					foreach (ControlNode control in section.Children)
					{
						foreach (TabNode node in control.Children)
						{
							if (node is ScribbleElement)
							{
								((ScribbleElement)node).PersistImageState();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The back button passes no sub-document handler to the dialog.
		/// </summary>
		public override void OnBackPressed()
		{
			this.ConfirmExit(null, null, null);
		}

		/// <summary>
		/// Before Proceed, document activities reset the session, purge expired records and reset
		/// the sub-document handler.
		/// </summary>
		private void OnDialogConfirmed(object sender, DialogClickEventArgs e)
		{
			if (this is XmlDocumentActivity)
			{
				(this as XmlDocumentActivity).HandlerContext.ResetSession();
				ConfiguredApplication.Instance.Store.PurgeExpiredRecords();
				// The multiplicity handlers may be absent here, since the Tier5 check above lets
				// that case through.
				if (ConfiguredApplication.theApp.MultiplicityHandler != null && ConfiguredApplication.theApp.MultiplicityHandler.SubDocMultiplicityHandler != null)
				{
					ConfiguredApplication.theApp.MultiplicityHandler.SubDocMultiplicityHandler.Reset();
				}
			}
			this.Proceed();
		}

		/// <summary>
		/// Positive finishes through OnCancelled without changing Preferences, Neutral restarts the
		/// exit confirmation, and any other button does nothing.
		/// </summary>
		protected void OnDialogClick(object sender, DialogClickEventArgs e)
		{ 
			if (e.Which == (int)DialogButtonType.Positive)
			{
				this.OnCancelled(sender, null);
				return;
			}
			if (e.Which == (int)DialogButtonType.Neutral)
			{
				this.ConfirmExit(sender, null, null);
			}
		}
		
		/// <summary>
		/// Dismissing the dialog counts as an exit through Proceed.
		/// </summary>
		public virtual void OnDialogDismissed(object sender, EventArgs e)
		{
			this.Proceed();
		}
		 
		public PageLayout Root
		{
			get
			{
				return this.Bridge;
			}
		}

		/// <summary>
		/// Preferences must be non-null; active records Stage3, inactive Stage4, and both finish
		/// the activity.
		/// </summary>
		protected void SetActiveState(bool active)
		{
			if (active)
			{
				this.Preferences.Kind = ScoringStage.Stage3;
			}
			else
			{
				this.Preferences.Kind = ScoringStage.Stage4;
			}
			this.Preferences.Value = null;
			ViewHelpers.FinishActivity(this);
		} 
    }
}
