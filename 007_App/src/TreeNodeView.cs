/*
 * Builds one header row of a tree-style document form. Boolean attributes on an XML element decide
 * the row's parts: a label, an optional expander image and at most one action button (check item,
 * reload, copy-from-previous or start confirmation), laid out in a weighted horizontal stack.
 * Expand, Collapse and the expander click change the expanded flag and then call
 * ApplyExpandedState, which updates child panels, swaps the expander bitmap, appends a summary of
 * the next field to the label and calls Root.MoveBefore. Check changes go through SetChecked,
 * which also makes the parent ControlNode recompute its layout.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;

using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

using nornedex.General.Forms;
using App.Configuration;
using Storage;
using Annotation;

namespace App
{
	public class TreeNodeView : DocumentField
	{
		/// <summary>
		/// Public label view. ApplyExpandedState and UpdateCountText rewrite its text, and
		/// LayoutItem sizes and positions it.
		/// </summary>
		public HostView LabelView;
		/// <summary>
		/// Holds at most one of the four button kinds. It stays null when no button attribute is
		/// set or when the check item cannot be built, and LayoutItem and Width branch on that
		/// null.
		/// </summary>
		private ActionButton actionButton;
		/// <summary>
		/// Set only when the check attribute is present and the configured entry list has at least
		/// one entry; HasCheckBox and IsChecked depend on it.
		/// </summary>
		private TabPageItem checkItem;
		/// <summary>
		/// Created only inside the expander-attribute branch of the constructor.
		/// </summary>
		private ImageView expanderImage;
		private bool expandable;
		private bool expanded;
		/// <summary>
		/// Kept so ApplyElementState can read a flag from the owner's element.
		/// </summary>
		private ControlNode owner;

		public TreeNodeView(ControlNode owner, XmlElement labelElement, string labelText, bool highlighted, bool wrapText, XmlElement element, int childCount, bool startExpanded)
			: base(owner, labelElement)
		{
			this.owner = owner;
			this.LabelView = addSecondaryNuggetLabel(labelText, true, wrapText);
			ViewHelpers.SetSize(this.LabelView, ScaleWidth(App.Layout.LabelWidth), ScaleHeight(App.Layout.LabelHeight));
			if (highlighted)
			{
				setWidgetAbsoluteSize(this.LabelView);
			}
			if (XmlHelper.GetBoolAttribute(element, StringDecoder.DecodeString(63583), false))
			{
				ViewHelpers.LogInfo(StringDecoder.DecodeString(108519));
				this.expandable = true;
				this.expanded = false;
				// Starts expanded when the caller asks for it, or when the flag attribute is off
				// and there are children. Otherwise the section starts collapsed and can still
				// be expanded.
				if (startExpanded || !XmlHelper.GetBoolAttribute(element, StringDecoder.DecodeString(108560), false) && childCount > 0)
				{
					this.expanded = true;
				}
				else
				{
					this.expandable = true;
					this.expanded = false;
				}
				this.expanderImage = new ImageView(Activity);
				ViewHelpers.ConfigureTab(this.expanderImage, View);
				this.expanderImage.Click += new EventHandler(OnExpanderClick);
				// This attribute hides the expander and clears both flags, even if the checks
				// above set expanded. The row then falls through to the two-part layout without
				// ApplyExpandedState.
				if (XmlHelper.GetBoolAttribute(element, StringDecoder.DecodeString(108601), false))
				{
					ViewHelpers.SetViewVisible(this.expanderImage, false);
					this.expandable = false;
					this.expanded = false;
				}
			}
			if (XmlHelper.GetBoolAttribute(element, StringDecoder.DecodeString(108634), false))
			{
				// Entry list ids of 0 or below skip the check item, so HasCheckBox stays false.
				int entryListId = Layout.Configuration.ReadInt(StringDecoder.DecodeString(108667));
				if (entryListId > 0)
				{
					EntryList entries = ConfiguredApplication.Instance.Store.GetEntries(entryListId);
					if (entries != null && entries.Count > 0)
					{
						// The check item is bound to the Id of the first entry only.
						this.checkItem = new TabPageItem(Activity, View, (View)null, StringDecoder.DecodeString(108708), entries[0].Id, new EventHandler(OnCheckItemClick));
						this.actionButton = this.checkItem.Handle;
					}
				}
			}
			else if (XmlHelper.GetBoolAttribute(element, StringDecoder.DecodeString(108715), false))
			{
				this.actionButton = ImageViewFactory.CreateImageView(Activity, View, StringDecoder.DecodeString(108758), new EventHandler(OnReloadButtonClick), true);
			}
			else if (XmlHelper.GetBoolAttribute(element, StringDecoder.DecodeString(108783), false))
			{
				this.actionButton = ImageViewFactory.CreateImageView(Activity, View, StringDecoder.DecodeString(108824), new EventHandler(OnPathButtonClick), true);
			}
			else if (XmlHelper.GetBoolAttribute(element, StringDecoder.DecodeString(108841), false))
			{
				// Uses the same image name as the path button, then replaces the bitmap with a
				// fixed resource id.
				this.actionButton = ImageViewFactory.CreateImageView(Activity, View, StringDecoder.DecodeString(108824), new EventHandler(OnConfirmStartClick), true);
				((ImageView)this.actionButton).SetImageBitmap(Activity.GetBitmap(Activity.Resources, 2131099862));
			}
			// Stack weights add up to 1: 0.1, 0.7 and 0.2 with a button, or 0.1 and 0.9 without
			// one.
			if (this.expandable)
			{
				if (this.actionButton != null)
				{
					CreateHorizontalStack(new View[] { this.expanderImage, this.LabelView, this.actionButton }, new float[] { 0.1f, 0.7f, 0.2f });
				}
				else
				{
					ViewHelpers.LogInfo(StringDecoder.DecodeString(108868));
					CreateHorizontalStack(new View[] { this.expanderImage, this.LabelView }, new float[] { 0.1f, 0.9f });
				}
				// Run once here so the first bitmap, the child panels and the label summary match
				// the initial expanded flag.
				ApplyExpandedState();
				return;
			}
			// Non-expandable rows get weights 0.8 and 0.2 and never run ApplyExpandedState, so the
			// label keeps its initial text.
			CreateHorizontalStack(new View[] { this.LabelView, this.actionButton }, new float[] { 0.8f, 0.2f });
		}

		public bool Expandable
		{
			get
			{
				return this.expandable;
			}
		}

		public bool Expanded
		{
			get
			{
				return this.expanded;
			}
		}

		private void OnConfirmStartClick(object sender, EventArgs e)
		{
			// When the hosting activity is any other type, the click does nothing.
			if (Activity is WorkOrderActivity2 workOrderActivity)
			{
				workOrderActivity.ConfirmStart();
			}
		}

		private void OnPathButtonClick(object sender, EventArgs e)
		{
			// Shows a yes/no question from two resource strings, with ShowSelectionPath as the
			// dialog click handler.
			ConfiguredApplication.ShowMessage(ConfiguredApplication.Instance.GetResourceString(2131427411), ConfiguredApplication.Instance.GetResourceString(2131427410), DialogTheme.YesNo, DialogKind.Question, DialogOptions.Button1, new EventHandler<DialogClickEventArgs>(ShowSelectionPath));
		}

		public bool HasCheckBox
		{
			get
			{
				return this.checkItem != null;
			}
		}

		public bool IsChecked
		{
			get
			{
				// Without a check item this is always false; otherwise it reflects IsEnabled,
				// which SetChecked writes.
				if (this.checkItem != null)
				{
					return this.checkItem.IsEnabled;
				}
				return false;
			}
		}

		private void OnExpanderClick(object sender, EventArgs e)
		{
			if (sender is ImageView)
			{
				// Logs the state it is about to switch to, then flips the flag.
				ViewHelpers.LogInfo(StringDecoder.DecodeString(107571) + (!this.expanded).ToString());
				this.expanded = !this.expanded;
				ApplyExpandedState();
			}
		}

		public void Expand()
		{
			// Does nothing when the row is not expandable or is already expanded, so the refresh
			// runs only on a real change; Collapse mirrors this.
			if (this.expandable && !this.expanded)
			{
				this.expanded = true;
				ApplyExpandedState();
			}
		}

		public void Collapse()
		{
			if (this.expandable && this.expanded)
			{
				this.expanded = false;
				ApplyExpandedState();
			}
		}

		private void ApplyExpandedState()
		{
			// Calls Clear on each SelectableItemPanel child when expanded and RefreshInternal when
			// collapsed; other child types are skipped.
			for (int i = 0; i < Item.Children.Count; i++)
			{
				SelectableItemPanel panel = Item.Children[i] as SelectableItemPanel;
				if (panel != null)
				{
					if (this.expanded)
					{
						panel.Clear();
					}
					else
					{
						panel.RefreshInternal();
					}
				}
			}
			int imageId = this.expanded ? 2131099747 : 2131099749;
			this.expanderImage.SetImageBitmap(Activity.GetBitmap(Activity.Resources, imageId));
			DensityHelper.ScaleToDensity(this.expanderImage, true, true, 1f);
			// The summary needs this row inside Item.Children with a following sibling that is an
			// UploadFieldBase, in an XmlDocumentActivity. If FormatValue2 returns empty, the label
			// falls back to the bare label attribute with no wrapping text.
			int index = Item.Children.IndexOf(this);
			if (index != -1 && Item.Children.Count > index + 1)
			{
				UploadFieldBase nextField = Item.Children[index + 1] as UploadFieldBase;
				if (nextField != null)
				{
					XmlDocumentActivity documentActivity = Activity as XmlDocumentActivity;
					if (documentActivity != null)
					{
						string value = nextField.GetValue();
						ViewHelpers.LogInfo(StringDecoder.DecodeString(107632) + value);
						string summary = documentActivity.HandlerContext.FormatValue2(nextField.Name, value);
						if (!string.IsNullOrEmpty(summary))
						{
							summary = StringDecoder.DecodeString(107657) + summary + StringDecoder.DecodeString(107664);
						}
						ViewHelpers.LogInfo(StringDecoder.DecodeString(107667) + summary);
						ViewHelpers.SetViewText(this.LabelView, ReadAttribute(StringDecoder.DecodeString(68316), "") + summary);
					}
				}
			}
			// Resets the expander size to 0.5 converted by ToPixels each time, after the density
			// scaling above.
			this.expanderImage.LayoutParameters = new LinearLayout.LayoutParams(DensityHelper.ToPixels(Activity, 0.5f), DensityHelper.ToPixels(Activity, 0.5f));
			Root.MoveBefore(Item);
		}

		private void OnCheckItemClick(object sender, EventArgs e)
		{
			// Toggles from the sender's current IsEnabled, then recomputes totals for the items in
			// the activity root that match this row.
			TabPageItem item = sender as TabPageItem;
			SetChecked(!item.IsEnabled);
			Collection<TextPreference> dependents = Activity.Root.FindMatchingItems(this);
			Activity.Root.ComputeTotals(dependents);
			Root.MoveBefore(Item);
		}

		private void OnReloadButtonClick(object sender, EventArgs e)
		{
			// When the item flag is set, the label update waits for the dialog, which calls
			// OnReloadClick; otherwise it runs at once.
			if (Item.GetBoolAttribute(StringDecoder.DecodeString(107692), false))
			{
				ConfiguredApplication.ShowMessage(Item.ReadAttribute(StringDecoder.DecodeString(107751), StringDecoder.DecodeString(107810)), StringDecoder.DecodeString(107883), DialogTheme.YesNo, DialogKind.Question, DialogOptions.Button1, new EventHandler<DialogClickEventArgs>(OnReloadClick));
				return;
			}
			UpdateLabelText();
		}

		private bool IsEmptyValue(object value)
		{
			// Null and empty strings count as empty, and any non-string value such as an
			// XmlElement counts as filled. For example, "" gives true and " " gives false.
			if (value != null)
			{
				return value is string && string.IsNullOrEmpty((string)value);
			}
			return true;
		}

		public override void SetEnabledState(bool enabled)
		{
			// Enabled state is shown only through visibility, and the expander image is not
			// affected.
			ViewHelpers.SetViewVisible(this.LabelView, enabled);
			if (this.actionButton != null)
			{
				ViewHelpers.SetViewVisible(this.actionButton, enabled);
			}
		}

		public override void DetachViews()
		{
			ViewHelpers.DisableViewTree(this.LabelView);
			ViewHelpers.DisableViewTree(this.expanderImage);
		}

		public override void LayoutItem(int top, int width)
		{
			// Without a button, the left edge comes from getCaptionLeft unless the flag stretches
			// the label to width minus two margins. With a button, for example width 600 and
			// button 100, available is 500: the label gets 250 and the button sits at x 250,
			// shifted down by ButtonTopOffset.
			int left = App.Layout.Margin;
			if (this.actionButton == null)
			{
				left = getCaptionLeft(this.LabelView, width, width);
				if (GetBoolAttribute(StringDecoder.DecodeString(107904), false))
				{
					ViewHelpers.SetSize(this.LabelView, width - 2 * App.Layout.Margin, this.LabelView.Height);
					left = App.Layout.Margin;
				}
				ViewHelpers.SetPosition(this.LabelView, left, top);
				return;
			}
			int available = width - this.actionButton.Width;
			ViewHelpers.SetSize(this.LabelView, available / 2, ScaleHeight(App.Layout.LabelHeight));
			ViewHelpers.SetPosition(this.LabelView, App.Layout.Margin, top);
			top += App.Layout.ButtonTopOffset;
			ViewHelpers.SetPosition(this.actionButton, available / 2, top);
		}

		public Color LabelColor
		{
			set
			{
				ViewHelpers.SetBackgroundColorIfEmpty(this.LabelView, value);
			}
		}

		public override int Width
		{
			get
			{
				// Returns the lowest bottom edge of the label and button, and Height returns the
				// label's top. For example, label top 40, label bottom 90 and button bottom 100
				// give a ContentHeight of 60.
				if (this.actionButton == null)
				{
					return this.LabelView.Bottom;
				}
				return Math.Max(this.LabelView.Bottom, this.actionButton.Bottom);
			}
		}

		public override int Height
		{
			get
			{
				return this.LabelView.Top;
			}
		}

		public int ContentHeight
		{
			get
			{
				return Width - Height;
			}
		}

		public void ShowSelectionPath(object sender, EventArgs e)
		{
			ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(107933));
			// Looks for a node with Item's name under the sibling just before Root, and copies its
			// filled field values into Item's matching fields.
			int index = Root.Parent.Children.IndexOf(Root);
			// At index 0 there is no previous sibling, so nothing is copied.
			int previousIndex = index - 1;
			string name = Item.Name;
			ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), string.Format(StringDecoder.DecodeString(107962), index, previousIndex, name));
			if (previousIndex < 0)
			{
				return;
			}
			foreach (ControlNode node in Root.Parent.Children[previousIndex].Children)
			{
				if (node.Name != name)
				{
					continue;
				}
				foreach (TabNode sourceNode in node.Children)
				{
					// Children whose element has either of these two names are never copied.
					if (sourceNode.Element.Name == StringDecoder.DecodeString(355) || sourceNode.Element.Name == StringDecoder.DecodeString(288))
					{
						continue;
					}
					UploadFieldBase source = sourceNode as UploadFieldBase;
					if (source == null)
					{
						continue;
					}
					// The source value is keyed by field name, position among siblings and the
					// source node's configuration level; the target is read with its own
					// Root.Level.
					object value = Activity.ReadString(source.Name, source.CountPreviousSiblings(), node.Configuration.Level);
					if (!IsEmptyValue(value))
					{
						foreach (TabNode targetNode in Item.Children)
						{
							UploadFieldBase target = targetNode as UploadFieldBase;
							if (target == null)
							{
								ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(108168));
								continue;
							}
							ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), string.Format(StringDecoder.DecodeString(108045), target.Name, target.CountPreviousSiblings(), source.CountPreviousSiblings(), value.ToString()));
							// A target matches only when both its name and its position among
							// siblings match the source.
							if (target.Name != source.Name || target.CountPreviousSiblings() != source.CountPreviousSiblings())
							{
								continue;
							}
							object current = Activity.ReadString(target.Name, target.CountPreviousSiblings(), target.Root.Level);
							// Only empty targets are written, and only string or XmlElement
							// values; the break stops at the first matching target either way.
							if (IsEmptyValue(current))
							{
								if (value is string text)
								{
									target.SetValue(text);
								}
								else if (value is XmlElement valueElement)
								{
									target.SetValue(valueElement);
								}
							}
							break;
						}
						continue;
					}
					ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(108213));
				}
			}
		}

		public void OnReloadClick(object sender, EventArgs e)
		{
			UpdateLabelText();
		}

		public void UpdateLabelText()
		{
			// The template attribute is expanded again for each primary-kind child field. Without
			// an XmlDocumentActivity the raw attribute text is used.
			string value = Item.ReadAttribute(StringDecoder.DecodeString(108232), "");
			foreach (TabNode node in Item.Children)
			{
				if (!SchemaConstants.IsPrimaryKind(node.Element.Name))
				{
					continue;
				}
				UploadFieldBase field = node as UploadFieldBase;
				if (field != null)
				{
					XmlDocumentActivity documentActivity = Activity as XmlDocumentActivity;
					string text = documentActivity != null ? documentActivity.HandlerContext.ExpandTemplate(value, null, documentActivity, null) : value;
					// Radio groups and choice fields select the text, and every other field gets
					// it as its value.
					if (field is RadioGroupPreference radioGroup)
					{
						radioGroup.SelectValue(text);
					}
					else if (field is ChoiceField2 choiceField)
					{
						choiceField.SelectItem(text);
					}
					else
					{
						field.SetValue(text);
					}
				}
			}
		}

		internal void ApplyElementState(XmlElement element)
		{
			// The int attributes default to -1, so an absent attribute never counts as set. If
			// none of the three match, the row is unchecked only when the owner's flag is set;
			// otherwise its state is left unchanged.
			if (XmlHelper.GetBoolAttribute(element, StringDecoder.DecodeString(108289), false) || XmlHelper.GetIntAttribute(element, StringDecoder.DecodeString(108298), -1) > 0 || XmlHelper.GetIntAttribute(element, StringDecoder.DecodeString(108351), -1) > 0)
			{
				SetChecked(true);
				return;
			}
			if (XmlHelper.GetBoolAttribute(this.owner.Element, StringDecoder.DecodeString(108456), false))
			{
				SetChecked(false);
			}
		}

		internal void SetCheckedState(bool isChecked)
		{
			SetChecked(isChecked);
		}

		private void SetChecked(bool isChecked)
		{
			// ComputeLayout on the parent runs even when the row has no check item.
			if (this.checkItem != null)
			{
				this.checkItem.IsEnabled = isChecked;
			}
			((ControlNode)Parent).ComputeLayout(isChecked);
		}

		internal void UpdateCountText(int position, int count, int pendingCount, int state)
		{
			string text = "";
			// && binds tighter than ||, so this is (position -1, count -1 and pendingCount at most
			// 0) or state -1. For example, position -1, count 0 and pending 3 take the pending
			// branch; position 2, count 5 and state 0 take the last branch.
			if (position == -1 && (count == -1 && pendingCount <= 0) || state == -1)
			{
				text = ReadAttribute(StringDecoder.DecodeString(68316), "");
			}
			else if (count == 0 && pendingCount != 0)
			{
				text = string.Format(StringDecoder.DecodeString(108479), ReadAttribute(StringDecoder.DecodeString(68316), ""), pendingCount);
			}
			else
			{
				text = string.Format(StringDecoder.DecodeString(108496), ReadAttribute(StringDecoder.DecodeString(68316), ""), position, count);
			}
			ViewHelpers.SetViewText(this.LabelView, text);
			// Invalidate makes the label redraw with its new text.
			this.LabelView.Invalidate();
		}
	}
}
