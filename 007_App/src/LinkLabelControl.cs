using System;
using System.Xml;
using nornedex.Android.UI;
using Android.Graphics;
using Android.Webkit;
using App.Files;

namespace App
{
    /// <summary>
    /// A label that runs a configured program when clicked.
    /// </summary>
    public class LinkLabelControl : DocumentField
    {
        public LinkLabel linkLabel;
        public LinkLabelControl(ControlNode context, XmlElement element,
            string text, bool readOnly,
            bool hidden) :
            base(context, element)
        {
            linkLabel = ViewHelpers.CreateLinkLabel(
                ReadAttribute(StringDecoder.DecodeString(68316), ""),
                OnLinkClicked, View, this);
            ViewHelpers.SetSize(linkLabel,
                ScaleWidth(global::App.Layout.LabelWidth),
                ScaleHeight(global::App.Layout.LabelHeight));
        }
        /// <summary>
        /// Uses empty text and leaves the label shown and editable; the extra constructor arguments
        /// are not read.
        /// </summary>
        public LinkLabelControl(ControlNode context, XmlElement element) :
            this(context, element, "", false, false)
        {
        }
        private void OnLinkClicked(object sender, EventArgs e)
        {
            if (linkLabel != null)
            {
                string program = ReadAttribute(
                    StringDecoder.DecodeString(107273), "");
                // An empty or absent program setting makes the click do nothing.
                if (!String.IsNullOrEmpty(program))
                {
                    FileActions.ShareFile(Activity, program);
                }
            }
        }
        /// <summary>
        /// The flag is applied as visibility, so a disabled label is hidden.
        /// </summary>
        public override void SetEnabledState(bool visible)
        {
            ViewHelpers.SetViewVisible(linkLabel, visible);
        }
        public override void SetChildVisibility(Android.Views.View parent)
        {
            // If the label already sits inside a group, the whole group is placed in the tab so
            // the label keeps its wrapper.
            if (ViewHelpers.FindParentViewGroup(linkLabel) !=
                null)
            {
                ViewHelpers.ConfigureTab(ViewHelpers.FindParentViewGroup(
                    linkLabel) as Android.Views.View, parent);
            }
            else
            {
                ViewHelpers.ConfigureTab(linkLabel, parent);
            }
        }
        public override void DetachViews()
        {
            ViewHelpers.DisableViewTree(linkLabel);
        }
        public override void LayoutItem(int top, int availableWidth)
        {
            ViewHelpers.SetPosition(linkLabel, global::App.Layout.Margin, top);
        }
        /// <summary>
        /// Only sets a background when the label has none yet.
        /// </summary>
        public Color LinkColor
        {
            set 
            {
                ViewHelpers.SetBackgroundColorIfEmpty(linkLabel, value);
            }
        }

        public override int Width
        {
            get
            {
                return linkLabel.Bottom;
            }
        }

        public override int Height
        {
            get
            {
                return linkLabel.Top;
            }
        }

        /// <summary>
        /// Derived from the edges, e.g. Top 40 and Bottom 90 give 50.
        /// </summary>
        public int TotalHeight
        {
            get
            {
                return Width - Height;
            }
        }
    }
}
