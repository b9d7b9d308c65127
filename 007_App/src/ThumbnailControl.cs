using static nornedex.General.Forms.ConfiguredApplication;
using static nornedex.General.Utilities.Misc;
using System;
using System.Collections.ObjectModel;
using System.Xml;
using nornedex.Android.UI;
using nornedex.General.Forms;
using System.IO;
using Android.Views;
using Android.Widget;
using System.Linq;
using Android.Graphics;
using App.Files;
using Storage;
using Transfers;

namespace App
{
    public class ThumbnailControl : DocumentField
    {
        private HostView hostView;
        private ActionButton actionButton;
        private View contentView;
        private TabNode parentNode;
        /// <summary>
        /// Built from a form element: a caption and the action button, which opens the list of the
        /// template's pages.
        /// </summary>
        public ThumbnailControl(ControlNode context, XmlElement element) :
            base(context, element)
        {
            hostView = addSecondaryNuggetLabel("", true);
            SelectionHandler handler = new SelectionHandler();
            handler.owner = this;
            handler.context = context;
            Bitmap icon = context.Context.GetBitmap(context.Context.Resources, 2131099744);
            actionButton = ImageViewFactory.CreateImageViewFromBitmap(View, Android.Graphics.Bitmap.CreateScaledBitmap(icon, 64, 64, false), handler.OnPageChanged, 64, 64);
        }
        /// <summary>
        /// Wraps an existing content view: the content is moved out of its parent into a horizontal
        /// row with the action button, and that row is placed where the content was.
        /// </summary>
        public ThumbnailControl(ControlNode context, XmlElement element, View content, FileEntry item, string pageKind, TabNode parent) :
            base(context, element)
        {
            parentNode = parent;
            contentView = content;
            // The choice list always starts with an entry whose id is -1, then one entry for the
            // configured page of this item; a missing page id also reads as -1.
            EventHandler showDetails = delegate (object sender, EventArgs e)
            {
                Collection<string> captions = new Collection<string>();
                Collection<int> ids = new Collection<int>();
                captions.Add(StringDecoder.DecodeString(124784));
                ids.Add(-1);
                string caption = StringDecoder.DecodeString(207553) + pageKind;
                // One page kind gets an extra suffix on its caption.
                if (pageKind == StringDecoder.DecodeString(63949))
                {
                    caption += StringDecoder.DecodeString(207610);
                }
                captions.Add(caption);
                int pageId = (int)ConfiguredApplication.Instance.Store.ConfigStore.ReadLongSetting(
                    StringDecoder.DecodeString(207629) + item.Id.ToString() + StringDecoder.DecodeString(65349), -1L);
                ids.Add(pageId);
                Navigator.Export(ConfiguredApplication.Instance.AppState, (Android.App.Activity)Activity, new SyncUpdateHandler(ApplyAction), captions, ids, 0);
            };
            // The icon is scaled to 64 by 64 pixels to match the button size passed below.
            Bitmap icon = context.Context.GetBitmap(context.Context.Resources, 2131099744);
            actionButton = ImageViewFactory.CreateImageViewFromBitmap(View, Android.Graphics.Bitmap.CreateScaledBitmap(icon, 64, 64, false), showDetails, 64, 64);

            // The parent must be read before the content is detached, or it would be lost.
            View parentView = (View)content.Parent;
            ViewHelpers.RemoveFromParent(content);
            // Content takes 0.8 and the button 0.2 of the row's weight.
            ViewHelpers.ConfigureTab((View)CreateHorizontalStack(new View[] { content, actionButton }, new float[] { 0.8f, 0.2f }, new LinearLayout(Activity), 1), parentView);
        }

        /// <summary>
        /// Prefers the button for the lower edge but the host view for the upper edge; with neither
        /// set both report 0.
        /// </summary>
        public override int Width
        {
            get
            {
                if (actionButton != null)
                {
                    return actionButton.Bottom;
                }
                else if (hostView != null)
                {
                    return hostView.Bottom;
                }
                return 0;
            }
        }

        public override int Height
        {
            get
            {
                if (hostView != null)
                {
                    return hostView.Top;
                }
                else if (actionButton != null)
                {
                    return actionButton.Top;
                }
                return 0;
            }
        }

        /// <summary>
        /// Left empty: sizing follows the layout weights set in the constructor.
        /// </summary>
        public override void LayoutItem(int top, int availableWidth)
        {
        }

        /// <summary>
        /// Receives the result of the choice list opened by the button.
        /// </summary>
        public void ApplyAction(string key, UiCallbackDispatcher setting)
        {
            try
            {
                // On removal the button is dropped, a picker parent is told the handle was
                // released, and the content fills the whole row.
                if (setting.Status == ColumnKind.Removed)
                {
                    ViewHelpers.RemoveFromParent(actionButton as View);
                    if (parentNode != null)
                    {
                        if (parentNode is ItemPickerView)
                        {
                            (parentNode as ItemPickerView).OnItemHandleReleased(this, true);
                        }
                    }
                    if (contentView != null)
                    {
                        contentView.LayoutParameters = new LinearLayout.LayoutParams(-1, -1);
                    }
                }
                else if (setting.Status == ColumnKind.Captured ||
                    setting.Status == ColumnKind.Created ||
                    setting.Status == ColumnKind.Updated ||
                    setting.Status == ColumnKind.Restored)
                {
                    // Only refreshes a button still attached to the view tree, so a removed button
                    // is not updated.
                    if (actionButton.Parent != null)
                    {
                        Bitmap image = ConfiguredApplication.Instance.LoadCachedImage(
                            Context, true, StringDecoder.DecodeString(107235));
                        actionButton.SetImageBitmap(Android.Graphics.Bitmap.CreateScaledBitmap(image, 64, 64, false));
                    }
                }
                else
                {
                    // refresh image from the file.
                    actionButton.SetImageBitmap(Android.Graphics.Bitmap.CreateScaledBitmap(Android.Graphics.BitmapFactory.DecodeFile(
                        System.IO.Path.Combine(GetImagesDirectory(), StringDecoder.DecodeString(107254))), 64, 64, false));
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a missing image, is shown as an error rather than thrown
                // back to the caller.
                WriteLog(ConfiguredApplication.Instance.DataDirectory, StringDecoder.DecodeString(106897) + ex.ToString());
            }
        }

        /// <summary>
        /// Opens the choice list as if the button were tapped.
        /// </summary>
        public void Activate()
        {
            actionButton.PerformClick();
        }

        private sealed class SelectionHandler
        {
            public ThumbnailControl owner;
            public ControlNode context;

            internal void OnPageChanged(object sender, EventArgs e)
            {
                Collection<string> captions = new Collection<string>();
                Collection<int> ids = new Collection<int>();
                // The list holds the -1 entry, the template, its parent template, then one entry
                // per item of every child template, in that order.
                int templateId = owner.Layout.Context.SourceId;
                captions.Add(StringDecoder.DecodeString(124784));
                ids.Add(-1);
                captions.Add(StringDecoder.DecodeString(207370));
                ids.Add(templateId);
                captions.Add(StringDecoder.DecodeString(207431));
                ids.Add(owner.Layout.Context.SecondaryId);
                foreach (int childId in ConfiguredApplication.Instance.Store.ConfigStore.GetChildIds(templateId))
                {
                    foreach (ConfigEntry entry in ConfiguredApplication.Instance.Store.GetEntries(childId))
                    {
                        captions.Add(StringDecoder.DecodeString(207492));
                        ids.Add(entry.Id);
                    }
                }
                // The new page goes right after the host view among its siblings.
                context.Context.RequestPermissions(captions, ids, ViewHelpers.IndexOfView(ViewHelpers.GetParentView(owner.hostView), owner.hostView) + 1);
            }
        }
    }
}
