/*
 * Gathers the page changes reported during a transfer and, when a transfer ends with success after
 * at least one change, posts one notification listing them. OnPageChanged sorts each event by its
 * label: events with one label store the page's text in changedPages and take the page out of
 * pendingPageIds, while other events queue the page id. OnVisibilityChanged handles the end
 * status. ShowNotification builds the text from both collections through BuildPageText, then trims
 * the pending list.
 */
using System;
using System.Xml;
using Android.App;
using Android.OS;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.Webkit;
using nornedex.General.Utilities;
using nornedex.General.Forms;
using System.Collections;
using System.Collections.Generic;
using Storage;
using Transfers;

namespace App {
  /// <summary>
  /// Collects the page changes a sync applies and, when the sync ends well after changes, posts
  /// one notification listing them.
  /// </summary>
  public class StatusNotifier : IDisposable {

    /// <summary>
    /// Kept only so Dispose can release the last posted notification.
    /// </summary>
    private Notification notification;
    /// <summary>
    /// Page ids from events without the matching label, in arrival order, with no duplicates.
    /// </summary>
    private List<int> pendingPageIds;
    /// <summary>
    /// Maps a page index to the text built at its first matching event.
    /// </summary>
    private Hashtable changedPages;
    /// <summary>
    /// Set by any page event and cleared only when a transfer fails.
    /// </summary>
    private bool hasChanges;
    private int messageCount;
    private string statusFilePath;
    private bool closing;
    /// <summary>
    /// A fixed id, so each post replaces the previous notification instead of adding another.
    /// </summary>
    private int notificationId=1;

    public StatusNotifier() {
      notification=null;
      statusFilePath=Misc.AddTrailingSeparator(ConfiguredApplication.Instance.DataDirectory)+StringDecoder.DecodeString(129364);
    }

    /// <summary>
    /// Drops both collections; the next event creates them again as needed.
    /// </summary>
    private void ClearPending() {
      if (pendingPageIds!=null) {
        pendingPageIds.Clear();
        pendingPageIds=null;
      }
      if (changedPages!=null) {
        changedPages.Clear();
        changedPages=null;
      }
    }

    /// <summary>
    /// Removes from the front so the newest maxCount ids remain: with 8 ids and maxCount 5, the
    /// first 3 are removed.
    /// </summary>
    private void TrimPending(int maxCount) {
      if (pendingPageIds!=null) {
        int count=pendingPageIds.Count;
        if (count>maxCount) {
          for (int i=0; i < count-maxCount; i++) {
            pendingPageIds.RemoveAt(0);
          }
        }
      }
    }

    public void MarkClosing() {
      closing=true;
    }

    public void OnPageChanged(object sender, TransferInfoEventArgs e) {
      ViewHelpers.LogInfo(StringDecoder.DecodeString(3232),StringDecoder.DecodeString(129084));
      hasChanges=true;
      if (e.Label==StringDecoder.DecodeString(129109)) {
        if (changedPages==null) {
          changedPages=new Hashtable();
        }
        // The Hashtable indexer returns null for a missing key, so text is built only once per
        // page and later events keep the first text.
        if (changedPages[e.Index]==null) {
          changedPages.Add(e.Index,BuildPageText(e.Index));
        }
        // A page queued earlier leaves the pending list once its matching event arrives.
        if (pendingPageIds!=null) {
          int index=pendingPageIds.IndexOf(e.Index);
          if (index!=- 1) {
            pendingPageIds.RemoveAt(index);
            return;
          }
        }
      } 
      else {
        if (pendingPageIds==null) {
          pendingPageIds=new List<int>();
        }
        // The IndexOf check keeps each id in the list at most once.
        if (pendingPageIds.IndexOf(e.Index)==- 1) {
          pendingPageIds.Add(e.Index);
        }
      }
    }

    /// <summary>
    /// Changes are only reported when a sync ends well; a failed sync resets the flag so the next
    /// sync needs fresh changes.
    /// </summary>
    public void OnVisibilityChanged(object sender, TransferStatusEventArgs e) {
      if (e.Succeeded) {
        if (hasChanges) {
          ShowNotification();
        }
        // The update install runs on every successful end, even when there were no changes.
        if (ConfiguredApplication.theApp.InstallDownloadedUpdate()) {
          LocationActivity activity=ConfiguredApplication.Instance.Context;
          if (activity!=null) {
            ((Activity)activity).RunOnUiThread(delegate () {
              ConfiguredApplication.theApp.ShowUpdateDialog();
            });
            return;
          }
        }
      }
      else {
        hasChanges=false;
      }
    }

    private void ShowNotification() {
      Android.Content.Context context;
      messageCount=0;
      System.Text.StringBuilder message=new System.Text.StringBuilder();
      // Each stored text gets a resource-string prefix, and empty texts are skipped. Hashtable
      // order is not defined, so lines may appear in any order.
      if (changedPages!=null) {
        IDictionaryEnumerator enumerator=changedPages.GetEnumerator();
        try {
          while (enumerator.MoveNext()) {
            DictionaryEntry entry=(DictionaryEntry)enumerator.Current;
            if (!string.IsNullOrEmpty(entry.Value.ToString())) {
              AppendMessage(message, ConfiguredApplication.Instance.GetResourceString(2131427422)+entry.Value.ToString());
            }
          }
        } 
        finally {
          IDisposable disposable = enumerator as IDisposable;
          if (disposable!=null) {
            disposable.Dispose();
          }
        }
      }
      // Text for pending pages is built now, at post time, unlike changedPages, whose text was
      // built when the event arrived.
      if (pendingPageIds!=null) {
        foreach (int pageId in pendingPageIds) {
          string pageText=BuildPageText(pageId);
          if (!string.IsNullOrEmpty(pageText)) {
            AppendMessage(message, pageText);
          }
        }
      }
      context=ConfiguredApplication.Instance.Context;
      // Without a context or a manager, nothing is posted and the pending list is not trimmed.
      if (context!=null) {
        Android.App.NotificationManager manager=context.GetSystemService(StringDecoder.DecodeString(109125)) as Android.App.NotificationManager;
        if (manager!=null) {
          notification=new Notification(2131099771,message.ToString());
          // The intent targets the context's own class, so tapping the notification reopens that
          // activity.
          Intent intent=new Intent(context,Java.Lang.Class.FromType(context.GetType()));
          // UpdateCurrent creates the pending intent or reuses an existing one, so the notification
          // always has a tap target.
          Android.App.PendingIntent pendingIntent=Android.App.PendingIntent.GetActivity(context,0,intent,PendingIntentFlags.UpdateCurrent|PendingIntentFlags.Immutable);
          notification.Defaults|=NotificationDefaults.All;
          // AutoCancel removes the notification once it is tapped.
          notification.Flags|=NotificationFlags.AutoCancel;
          notification.SetLatestEventInfo(context,StringDecoder.DecodeString(129112)+ConfiguredApplication.Instance.LocalizedTitle+StringDecoder.DecodeString(66379),message.ToString(),pendingIntent);
          manager.Notify(notificationId,notification);
          // Keeps only the five newest pending ids for later posts; changedPages is left as it is.
          TrimPending(5);
        }
      }
    }

    private void AppendMessage(System.Text.StringBuilder builder, string text) {
      builder.Append(text);
      messageCount++;
    }

    /// <summary>
    /// Builds a page's line from six numbered fields of its settings document. Fields 1–2 form the
    /// head and 3–6 the detail. A cache item whose Index is -1 yields an empty string.
    /// </summary>
    private string BuildPageText(int pageId) {
      string headText="";
      string detailText="";
      CacheItem item=ConfiguredApplication.Instance.Store.GetCacheItem(pageId);
      if (item.Index!=- 1) {
        SettingsDocument2 settings=ConfiguredApplication.Instance.Store.LoadDocument(item.Index);
        if (settings!=null) {
          for (int field=1; field < 7; field++) {
            XmlNode fieldNode=settings.SelectSingleNode(StringDecoder.DecodeString(129151)+field.ToString());
            string fieldText="";
            bool resolved=false;
            if (fieldNode!=null) {
              string fieldName=fieldNode.Value;
              if (!string.IsNullOrEmpty(fieldName)) {
                // A field named with this decoded value skips the template lookup and uses the
                // fallback.
                if (fieldName!=StringDecoder.DecodeString(2701)) {
                  XmlNode templateNode=settings.SelectSingleNode(StringDecoder.DecodeString(129204)+fieldName+StringDecoder.DecodeString(129317));
                  if (templateNode!=null) {
                    string template=templateNode.Value;
                    if (!string.IsNullOrEmpty(template)) {
                      resolved=true;
                      fieldText=PageCache.ResolveText(template,item.Document,pageId);
                    }
                  }
                }
              }
            }
            // Only fields 1–4 have fallbacks (modified time, category, status and record name);
            // fields 5 and 6 stay empty.
            if (!resolved) {
              switch (field) {
                case 1:
                fieldText=Misc.ToDisplayText(item.Modified);
                break;
                case 2:
                fieldText=ConfiguredApplication.Instance.Store.GetRecordName(item.CategoryId);
                break;
                case 3:
                fieldText=ConfiguredApplication.Instance.Store.GetRecordName(item.StatusId);
                break;
                case 4:
                fieldText=ConfiguredApplication.Instance.Store.GetRecordName(item.Index);
                break;
              }
            }
            // For example, if field 1 gives "A" and field 2 gives "B", the head becomes "A", the
            // separator, then "B".
            if (field<=2) {
              headText=JoinText(headText,fieldText);
            } 
            else {
              detailText=JoinText(detailText,fieldText);
            }
          }
        }
      }
      // The separator goes between head and detail only when both are non-empty.
      if (headText!="") {
        if (detailText!="") {
          return headText+StringDecoder.DecodeString(59)+detailText;
        }
        return headText;
      }
      return detailText;
    }

    /// <summary>
    /// JoinText("", "x") returns "x", while JoinText("a", "") returns "a" followed by the
    /// separator.
    /// </summary>
    private string JoinText(string first, string second) {
      string result="";
      if (!string.IsNullOrEmpty(first)) {
        result=first+StringDecoder.DecodeString(5396);
      }
      result+=second;
      return result;
    }

    /// <summary>
    /// A second call does nothing, because the field is set to null.
    /// </summary>
    public void Dispose() {
      if (notification!=null) {
        notification.Dispose();
        notification=null;
      }
    }

  }

}
