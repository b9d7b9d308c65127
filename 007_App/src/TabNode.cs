/*
 * Provides the shared base for leaf nodes that sit inside a ControlNode. It stores the XML element
 * and parent, gives do-nothing defaults for view hooks that subclasses override, and offers
 * helpers that subclasses call while building and placing their views. addSecondaryNuggetLabel
 * reads attributes, may expand a template and number the text, then sizes the label through
 * setWidgetSize; arrangeCaptionedWidget then places a caption and widget using the parent item's
 * caption width and gravity. The lookup helpers split one colon-separated attribute into table,
 * field and optional mapping, and resolve a value to an id, Guid or record through the application
 * store.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;
using nornedex.General.Forms;
using Android.Views;
using Android.Widget;
using nornedex.Android.UI;
using App.Configuration;
using App.Files;
using Storage;

namespace App
{
	public abstract partial class TabNode:ConfigurableNode
	{
		/// <summary>
		/// Set through setOwner; nothing in this class reads it.
		/// </summary>
		internal ItemGroup Owner;

		/// <summary>
		/// The element and parent are assigned first, so they are already set when InitializeState
		/// runs.
		/// </summary>
		public TabNode(ControlNode parent, XmlElement xmlElement)
		{
			this.xmlElement = xmlElement;
			this.parent = parent;
			InitializeState();
		}

		/// <summary>
		/// Subclasses position their own views starting at vertical offset top within the given
		/// width.
		/// </summary>
		public abstract void LayoutItem(int top, int width);

		public virtual Boolean ContainsView(View v)
		{
			// The default implementation returns false
			return false;
		}

		public virtual void SetEnabledState(Boolean visible)
		{
			// The default implementation does nothing
		}

		public virtual void DetachViews()
		{
			// The default implementation does nothing
		}

		public virtual void Refresh(Boolean redraw)
		{
			// The default implementation does nothing
		}

		public virtual Boolean TakeFocus()
		{
			// A node without a view of its own takes no focus
			return false;
		}

		public virtual View ContentView
		{
			// Null by default; subclasses that own a view override this.
			get { return null; }
		}

		/**
		 * Returns this element's index in the order of its siblings with the same name,
		 * considering only those elements before it.
		 */
		public int CountPreviousSiblings()
		{
			ControlNode item = Item;
			FormSection parentNugget = ((FormSection)item.Parent);
			int sequence = 0;
			// Scans every child of the item's parent section that shares the item's name, and
			// counts TabNodes named like this one until this node is reached. For example, two
			// earlier same-named items holding one matching node each give 2. If this node is
			// never met, the total of all matches is returned.
			foreach (ControlNode widget in parentNugget.Children)
			{
				if (widget.Name == item.Name)
				{
					foreach (TabNode sliceWidget in widget.Children)
					{
						if (sliceWidget == this)
							return sequence;
						else if (sliceWidget.Name == Name)
							sequence++;
					}
				}
			}
			return sequence;
		}

		public HostView addSecondaryNuggetLabel(string caption)
		{
			// Defaults: no forced creation, no highlight.
			return addSecondaryNuggetLabel(caption, false);
		}

		public HostView addSecondaryNuggetLabel(string caption, Boolean forceCreation)
		{
			return addSecondaryNuggetLabel(caption, forceCreation, false);
		}

		public HostView addSecondaryNuggetLabel(string caption, Boolean forceCreation, Boolean highlight)
		{
			  HostView label = null;
			  // Text comes from the snLabel attribute, with caption passed as the fallback.
			  string title = GetAttributeText("snLabel", caption);

			  // With an empty title and no forced creation, no label is built and null is
			  // returned.
			  if (!string.IsNullOrEmpty(title) || forceCreation)
			  {
					// Template expansion runs only for titles containing '#' and only when the
					// activity is an XmlDocumentActivity.
					if (title.IndexOf("#") != -1){
						XmlDocumentActivity activity = Activity as XmlDocumentActivity;
						if (activity != null){
							title = activity.HandlerContext.ExpandTemplate(title, null, activity, null);
						}
					}
					
				  if (IsOptionSet)
				  {
					  // Numbers repeated nodes from one, so a node with two earlier same-named
					  // siblings gets " (3)".
					  title = title + " (" + (CountPreviousSiblings() + 1).ToString() + ")";
				  }
					// An empty caption gives a primary label, or a gradient label when
					// labelOnTextBox is set; otherwise a secondary label, at Warning level when
					// highlight is true.
					if (caption == "")
					{
						if (GetBoolAttribute("labelOnTextBox", false))
						{
							label = ViewHelpers.CreateGradientLabel(OwnerForm.Context, title, AlertLevel.Notice);
						}else{
							label = ViewHelpers.CreatePrimaryLabel(OwnerForm.Context, title, AlertLevel.Info);
						}
					}else{ 
							label = ViewHelpers.CreateSecondaryLabel(this, highlight ? AlertLevel.Warning : AlertLevel.None);
							ViewHelpers.SetTextViewText(label, title);
					}
				  setWidgetSize(label);
			  }
			  return label;
		}

		protected SecondaryNuggetLabel createSecondaryNuggetLabel(AlertLevel labelType)
		{
			return ViewHelpers.CreateSecondaryLabel(this, labelType);
		}

		public override Boolean HasVisibleDescendant()
		{
			return false;
		}

		public void setOwner(ItemGroup owner)
		{
			Owner = owner;
		}

		public override View FirstChildView
		{
			get { return null; }
		}

    public void addLabelMenu(TextBox tb)
    {
				// Only values above 1 change the text box; the default of 1 leaves it untouched.
				int minLines = GetIntAttribute("labelAsTextBoxParent", 1);
        if (minLines > 1)
        {
          ViewHelpers.ApplyMinLines(tb, minLines);
        }
    }

    public Boolean IsOptionSet {
      get
      {
					// When true, labels built by addSecondaryNuggetLabel get a sequence suffix.
					return GetBoolAttribute("singleColumnIrregularTable", false);
      }
    }

    public void setWidgetSize(View widget)
    {
      setWidgetSize(widget, App.Layout.PrimaryTexts);
    }

    public void setWidgetAbsoluteSize(View widget)
    {
      setWidgetSize(widget, App.Layout.SecondaryTexts);
    }

    /// <summary>
    /// dimensionsGroup holds attribute names by position: 0 font, 1 bold value, 2 the value meaning
    /// bold, 3 height, 4 fill width, 5 mask flag, 6 width.
    /// </summary>
    private void setWidgetSize(View widget, string[] dimensionsGroup)
    {
			ViewHelpers.ConfigureTab(widget, parent.View);
			int widgetWidth, widgetHeight;

			//Set text style
			if (!(widget is HostViewBase))
			{
				// Any styling failure is swallowed so that sizing below still runs.
				try
				{
					Annotation.ItemInfo style = ViewHelpers.GetStyleValue(widget);
					String fontName = ReadAttribute(dimensionsGroup[0], style.Label);
					// The default is the bold token when the current style is bold. Since
					// style.Style is kept, the attribute can add bold but not remove it.
					String boldValue = ReadAttribute(dimensionsGroup[1], (style.Style & Annotation.ItemStyle.Bold) == Annotation.ItemStyle.Bold ? dimensionsGroup[2] : "");
					float size = GetFloatAttribute(StringDecoder.DecodeString(114905), style.Weight);
					ViewHelpers.ApplyStyle(widget, fontName, size, style.Style | (boldValue == dimensionsGroup[2] ? Annotation.ItemStyle.Bold : Annotation.ItemStyle.Default));
				} catch { }
			}

			Boolean widthFill = GetBoolAttribute(dimensionsGroup[4], false);
			// -1 marks a dimension that is not configured.
			widgetHeight = GetIntAttribute(dimensionsGroup[3], -1);
			widgetWidth = GetIntAttribute(dimensionsGroup[6], -1);
			if (widthFill)
			{
				// Fill width overrides any configured width with 9999.
				widgetWidth = 9999;
			}

			// Host views receive the raw values, including -1 and 9999, unscaled, and skip masking
			// and length limits.
			if (widget is HostView)
			{
				((HostView)widget).SetMeasuredSize(widgetWidth, widgetHeight);
				return;
			}

			// Unset dimensions keep the view's current size; configured ones are scaled.
			if (widgetWidth == -1)
				widgetWidth = widget.Width;
			else
				widgetWidth = ScaleWidth(widgetWidth);

			if (widgetHeight == -1)
				widgetHeight = widget.Height;
			else
				widgetHeight = ScaleHeight(widgetHeight);

			if (widget is TextBox)
			{
				TextBox tb = (TextBox)widget;
				// Masking happens only when the attribute is literally "true".
				if (ReadAttribute(dimensionsGroup[5], "") == "true")
				{
					ViewHelpers.MaskTextBox(tb, '*');
				}
				// inputAlignMode supplies the maximum input length; -1 means no limit is set.
				int maxLength = GetIntAttribute("inputAlignMode", -1);
				if (maxLength != -1)
				{
					ViewHelpers.SetTextBoxMaxLength(tb, maxLength);
				}
			}
			ViewHelpers.SetSize(widget, widgetWidth, widgetHeight);
    }

		public ControlNode Item
		{
			// Assumes the parent is a ControlNode.
			get { return (ControlNode)parent; }
		}

		public FormSection Root
		{
			get { return Item.Configuration; }
		}

    public void arrangeCaptionedWidget(int top, HostView caption, View widget, int availableWidth)
    {
			arrangeCaptionedWidget(top, caption, widget, availableWidth, false);
    }
    public void arrangeCaptionedWidget(int top, HostView caption, View widget, int availableWidth, Boolean captionAbove)
    {
			arrangeCaptionedWidget(top, caption, widget, availableWidth, captionAbove, false);
    }
    public void arrangeCaptionedWidget(int top, HostView caption, View widget, int availableWidth, Boolean captionAbove, Boolean stretchWidget)
    {
			arrangeCaptionedWidget(top, caption, widget, availableWidth, captionAbove, stretchWidget, false);
    }
    public void arrangeCaptionedWidget(int top, HostView caption, View widget, int availableWidth, Boolean captionAbove, Boolean stretchWidget, Boolean keepWidgetWidth)
		{
			// The caption column width comes from the item's HalfHeight. With availableWidth 300,
			// captionWidth 100 and StrokeWidth 4, captionSpace is 96 and widgetSpace is 196; when
			// stacked, both become 300 - 8 = 292.
			int captionWidth = Item.HalfHeight;
			Boolean stacked = false;
			int captionSpace = captionWidth - App.Layout.StrokeWidth;
			int widgetSpace = availableWidth - captionWidth - App.Layout.StrokeWidth;
			if (Item.IsContainer || captionAbove)
			{
				stacked = true;
				captionSpace = availableWidth - 2 * App.Layout.StrokeWidth;
				widgetSpace = captionSpace;
			}

			// An oversized widget is shrunk to widgetSpace unless keepWidgetWidth is set; a widget
			// that fits is stretched to at least widgetSpace only on request.
			if (widget.Width > widgetSpace)
			{
				if (!keepWidgetWidth)
				{
					ViewHelpers.SetSize(widget, widgetSpace, widget.Height);
				}
			}
			else if (stretchWidget)
			{
				ViewHelpers.SetMinimumWidth(widget, widgetSpace);
			}

			int captionLeft = App.Layout.StrokeWidth;
			// With Import gravity nothing is positioned at all.
			if (Item.ResolvedGravity != MenuItem2.Import)
			{
				if (caption != null)
				{
					captionLeft = getCaptionLeft(caption, captionSpace, captionWidth);
				}
				int widgetLeft;
				// captionAbove forces the Account case, which centres the widget in widgetSpace: 4
				// + (292 - 200) / 2 = 50 for a 200-wide widget.
				switch (captionAbove ? MenuItem2.Account : Item.ResolvedGravity)
				{
					case MenuItem2.Edit:
					case MenuItem2.Format:
					case MenuItem2.Window:
						widgetLeft = captionWidth + App.Layout.StrokeWidth;
						break;
					case MenuItem2.Insert:
					case MenuItem2.Table:
					case MenuItem2.Export:
						// Centres the widget in the width right of the caption: 100 + 4 + (300 -
						// 100 - 150) / 2 = 129 for a 150-wide widget.
						widgetLeft = captionWidth + App.Layout.StrokeWidth + (availableWidth - captionWidth - widget.Width) / 2;
						break;
					case MenuItem2.View:
					case MenuItem2.Tools:
					case MenuItem2.Help:
						// Right-aligns the widget against the full available width.
						widgetLeft = availableWidth - widget.Width - App.Layout.StrokeWidth;
						break;
					case MenuItem2.Print:
						widgetLeft = App.Layout.StrokeWidth;
						break;
					case MenuItem2.Settings:
					case MenuItem2.Account:
						if (!keepWidgetWidth || widgetSpace >= widget.Width)
						{
							widgetLeft = App.Layout.StrokeWidth + (widgetSpace - widget.Width) / 2;
						}
						else
						{
							widgetLeft = App.Layout.StrokeWidth;
						}
						break;
					case MenuItem2.Share:
						// Right-aligns within widgetSpace rather than the full width.
						widgetLeft = widgetSpace - widget.Width - App.Layout.StrokeWidth;
						break;
					default:
						widgetLeft = captionWidth + App.Layout.StrokeWidth;
						break;
				}

				// Without a caption only the widget is placed, at the top.
				if (caption == null)
				{
					ViewHelpers.SetPosition(widget, widgetLeft, top);
					return;
				}
				if (stacked)
				{
					ViewHelpers.SetPosition((View)caption, captionLeft, top);
					// An empty caption takes no vertical room; otherwise the widget sits below it
					// by its height plus BorderWidth.
					int captionHeight = ((TextView)caption).Text != "" ? ((View)caption).Height + App.Layout.BorderWidth : 0;
					ViewHelpers.SetPosition(widget, widgetLeft, top + captionHeight);
					return;
				}
				arrangeSideBySide(top, caption, widget, captionLeft, widgetLeft);
			}
		}

		public void arrangeSideBySide(int top, HostView caption, View widget, int captionLeft, int widgetLeft)
		{
			// Both views are vertically centred in a row as tall as the taller one. A 20-high
			// caption beside a 40-high widget is offset 10 and the widget 0.
			int rowHeight = Math.Max(((View)caption).Height, widget.Height);
			ViewHelpers.SetPosition((View)caption, captionLeft, top + (rowHeight - ((View)caption).Height) / 2);
			ViewHelpers.SetPosition(widget, widgetLeft, top + (rowHeight - widget.Height) / 2);
		}

		public int getCaptionLeft(HostView caption, int captionSpace, int captionWidth)
		{
			// The caption is first passed captionSpace; the cases below then align using its
			// Width.
			caption.AnimateToHeight(captionSpace);
			int left;
			switch (Item.ResolvedGravity)
			{
				case MenuItem2.Edit:
				case MenuItem2.View:
				case MenuItem2.Insert:
					left = App.Layout.StrokeWidth;
					break;
				case MenuItem2.Format:
				case MenuItem2.Tools:
				case MenuItem2.Table:
					left = App.Layout.StrokeWidth + (captionWidth - ((View)caption).Width) / 2;
					break;
				case MenuItem2.Window:
				case MenuItem2.Help:
				case MenuItem2.Export:
					// Right-aligns within the caption column and throws when the caption is wider
					// than that column.
					left = captionWidth - ((View)caption).Width - App.Layout.StrokeWidth;
					if (captionWidth < ((View)caption).Width)
					{
						throw new ApplicationException(StringDecoder.DecodeString(159789) + ((TextView)caption).Text + StringDecoder.DecodeString(5396) + captionWidth.ToString() + StringDecoder.DecodeString(3961) + ((View)caption).Width.ToString());
					}
					break;
				case MenuItem2.Print:
				case MenuItem2.Share:
				case MenuItem2.Settings:
					left = App.Layout.StrokeWidth;
					break;
				case MenuItem2.Account:
					// Centres within captionSpace rather than captionWidth.
					left = App.Layout.StrokeWidth + (captionSpace - ((View)caption).Width) / 2;
					break;
				default:
					left = App.Layout.StrokeWidth;
					break;
			}
			return left;
		}

		public virtual void SetChildVisibility(View parent)
		{
			// The default implementation does nothing
		}

		public void addMenuItems(XmlNode node, string xpath, View anchor, EventHandler handler, string textAttribute)
		{
			// Nothing is built when the XPath selects no node list.
			XmlNodeList nodes = node.SelectNodes(xpath);
			if (nodes != null)
			{
				ViewHolder menu = ViewHolder.Create(anchor);
				menu.Dismissed += new EventHandler(Activity.OnDialogDismissed);
				EventHandler clickHandler = handler;
				// A null handler is replaced by a no-op so every item has a click handler.
				if (clickHandler == null)
				{
					clickHandler = new EventHandler(ViewHolder.HandleNoOp);
				}
				foreach (XmlNode item in nodes)
				{
					XmlElement element = (XmlElement)item;
					string textId = element.GetAttribute(StringDecoder.DecodeString(96558));
					string text = "";
					// Text precedence: a localized name looked up by numeric id, then the caller's
					// textAttribute, then a fixed attribute. Elements that end with empty text are
					// skipped.
					if (!string.IsNullOrEmpty(textId))
					{
						text = ConfiguredApplication.Instance.Store.GetLocalizedName(Convert.ToInt32(textId));
					}
					else if (!string.IsNullOrEmpty(textAttribute) && element.HasAttribute(textAttribute))
					{
						text = XmlHelper.GetAttributeText(element, textAttribute, null, ConfiguredApplication.Instance.AppSettingValue);
					}
					else
					{
						text = element.GetAttribute(StringDecoder.DecodeString(2305));
					}

					if (!string.IsNullOrEmpty(text))
					{
						// Elements of one name become plain items; all others become branches that
						// receive their own child elements.
						if (item.Name != StringDecoder.DecodeString(159838))
						{
							menu.AddXmlBranch(text, clickHandler, item.SelectNodes("*"));
						}
						else
						{
							menu.AddItem(text, clickHandler);
						}
					}
				}
			}
		}

		public virtual void OnBindComplete()
		{
			// The default implementation does nothing
		}

		protected string getLookupTable()
		{
			// The lookup attribute has the form table:field:mapping; "a:b:3" gives table "a".
			return ReadAttribute(StringDecoder.DecodeString(159861), "").Split(':')[0];
		}

		protected string getLookupField()
		{
			// Null when the attribute has no field part.
			string[] parts = ReadAttribute(StringDecoder.DecodeString(159861), "").Split(':');
			if (parts.Length > 1)
			{
				return parts[1];
			}
			return null;
		}

		protected object resolveLookupValue(object value)
		{
			// Without a field part the value is returned unchanged.
			string[] parts = ReadAttribute(StringDecoder.DecodeString(159861), "").Split(':');
			if (parts.Length > 1)
			{
				if (value != null)
				{
					string field = parts[1];
					// For "a:b:3" and value "42", id 42 is mapped through mapping 3 and the
					// store's value of field "b" for the mapped id is returned. An empty field
					// returns the id itself.
					int id = ViewHelpers.ParseIntOrDefault(value.ToString(), -1);
					if (id != -1)
					{
						if (parts.Length > 2)
						{
							int mapping = ViewHelpers.ParseIntOrDefault(parts[2], -1);
							if (mapping != -1)
							{
								id = ConfiguredApplication.Instance.Store.ConfigStore.ResolveMapping(id, mapping);
							}
						}
						if (!string.IsNullOrEmpty(field))
						{
							return ConfiguredApplication.Instance.Store.GetRecordValue(id, field);
						}
						return id;
					}
					// Guid values cannot parse as ints, so they are resolved here by Guid.
					if (value is Guid)
					{
						if (!string.IsNullOrEmpty(field))
						{
							return ConfiguredApplication.Instance.Store.GetRecordValue((Guid)value, field);
						}
						return value;
					}
				}
			}
			// Values of any other kind pass through unchanged.
			return value;
		}

		protected Collection<FileEntry> getLookupRecords(string kind, object value)
		{
			object resolved = resolveLookupValue(value);
			// Only int results lead to a query. The activity's handler context is preferred;
			// otherwise only one kind is merged from the config store, and every other case gets a
			// new empty collection.
			if (resolved != null && resolved is int)
			{
				if (Activity is XmlDocumentActivity)
				{
					return ((XmlDocumentActivity)Activity).HandlerContext.GetRecords(kind, (int)resolved);
				}
				if (kind == StringDecoder.DecodeString(63949))
				{
					return ConfiguredApplication.Instance.Store.ConfigStore.MergeEntriesByName(kind, (int)resolved);
				}
			}
			return new Collection<FileEntry>();
		}

		protected ItemRecord2 getLookupItem(object value)
		{
			// An int finds a record by id, a Guid by Guid; anything else gives null.
			object resolved = resolveLookupValue(value);
			if (resolved != null)
			{
				if (resolved is int)
				{
					return ConfiguredApplication.Instance.Store.FindRecordById((int)resolved);
				}
				if (resolved is Guid)
				{
					return ConfiguredApplication.Instance.Store.FindRecordByGuid((Guid)resolved);
				}
			}
			return null;
		}
	}
}
