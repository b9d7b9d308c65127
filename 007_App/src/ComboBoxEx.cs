/*
 * Shows a picker field's chosen item as a vertical stack of views: an optional combo box selector,
 * a title, a link label, two action prompts and a summary label built from a template. Bind stores
 * the field and can add the selector, then BuildControls removes the old views and creates new
 * ones from a ContextInfo. Picking an entry in the selector looks up the matching store item and
 * rebuilds the views. Layout stacks each view below the last to find the total height. The file
 * also holds a selection event argument and an item that sorts by the text of its first entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Android.Views;
using nornedex.General.Forms;
using nornedex.Android.UI;
using App.Configuration;
using Storage;

namespace App
{
	/// <summary>
	/// Child views are kept in fields and positioned by PlaceChild rather than by the LinearLayout
	/// itself.
	/// </summary>
	public class FieldLayout: global::Android.Widget.LinearLayout
	{
		#region - Dependencies - 
		
		/// <summary>
		/// Stays null unless Bind is called with withSelector true; BuildControls only shows a
		/// title while this is null.
		/// </summary>
		private ComboBoxEx? comboBox;
		private HostView titleView;
		private LinkLabel linkLabel;
		private LabeledField descriptionField;
		private LabeledField detailsField;
		private PickerFieldBase pickerField;
		
		/// <summary>
		/// Set from the constructor and read and written through AllowEmpty.
		/// </summary>
		private bool multiSel;
		
		public HostView summaryLabel;
		private System.Xml.XmlElement xmlElement;
		
		/// <summary>
		/// Style values and margins from SetValues, passed to every ApplyStyles call; until
		/// SetValues runs, null is passed.
		/// </summary>
		private Dictionary<string, string>? ListaParDb = null;
		
		private ControlNode.LayoutMargins? colView = null;
		
		
		public FieldLayout(
			global::Android.Content.Context context,
			bool multiselection,
			System.Xml.XmlElement element
		) : base(context)
		{
			this.multiSel = multiselection;
			this.xmlElement = element;
			
			// Fills the parent's width and wraps the content's height; OnLayoutRequested later
			// sets an explicit size.
			this.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
			base.Orientation = global::Android.Widget.Orientation.Vertical;
		}
		#endregion
		
		
		#region - Properties -

		/// <summary>
		/// Returns null when Bind was not called with a selector.
		/// </summary>
		public ComboBoxEx Selector
		{
			get { return this.comboBox!; }
		}
		
		public bool AllowEmpty
		{
			get { return this.multiSel; }
			set { this.multiSel = value; }
		}
		
		/// <summary>
		/// pickerField is stored first because BuildControls, UpdateSummary and the click handlers
		/// all read it.
		/// </summary>
		public void Bind(
			PickerFieldBase field,
			bool withSelector,
			ContextInfo info
		)
		{
			this.pickerField = field;
			
			#region - Preparation ComboBox -
			if (withSelector)
			{
				comboBox = ViewHelpers.CreateComboBoxFromContext((global::Android.Content.Context)field.OwnerForm.Activity);
				ViewHelpers.BindItemSelected(comboBox, this.OnSelectorItemSelected);
				ViewHelpers.ConfigureTab(comboBox, this);
				comboBox.InitSimple(field);
			}
			
			BuildControls(info);
			#endregion
		}
		
		/// <summary>
		/// Binds without a selector, and only ThirdValue is set, so the title and the details
		/// prompt are skipped because their texts are empty.
		/// </summary>
		internal void BindValue(
			PageCache page,
			string description
		)
		{
			
			var vb_rf = new ContextInfo()
			{
				ThirdValue = description
			};
			
			Bind(page, false, vb_rf);
			
		}
		
		#endregion

		/// <summary>
		/// Always returns null, so a caller can detach a view and clear its field in one
		/// assignment.
		/// </summary>
		private global::Android.Views.View? DetachView(global::Android.Views.View view)
		{
			if (view != null)
			{
				ViewHelpers.RemoveFromParent(view);
			}
			return null;
		}
		
		private void BuildControls(ContextInfo info)
		{
			// Clean previous controls
			this.titleView = (HostView?)DetachView(this.titleView);
			this.linkLabel = (nornedex.Android.UI.LinkLabel?)DetachView(this.linkLabel);
			this.descriptionField = (LabeledField?)DetachView(this.descriptionField);
			this.detailsField = (LabeledField?)DetachView(this.detailsField);
			this.summaryLabel = (HostView?)DetachView(this.summaryLabel);
			
			// A null info, as passed when the selector reports -1, leaves every built view
			// removed.
			if (info != null)
			{
				// The title appears only when there is no selector and FirstValue is not empty.
				if (this.comboBox == null)
				{
					if (!string.IsNullOrEmpty(info.FirstValue))
					{
						this.titleView = ViewHelpers.CreateSecondaryLabel(this.pickerField!, AlertLevel.Severe);
						ViewHelpers.ConfigureTab(this.titleView, this);
						((global::Android.Widget.TextView)this.titleView).Text = info.FirstValue;
						this.pickerField!.Item.ApplyStyles(
							this.titleView, this.ListaParDb, "", this.colView
						);
					}
				}
				
				this.linkLabel = ViewHelpers.CreateLinkLabel(info.SecondValue, this.OnLinkClick, this, this.pickerField);
				
				// Each XML attribute disables one action: when it is true, that action's text and
				// handler are both null. Both prompts get the same text and handler arrays, and
				// the open handler also serves as each prompt's own click handler.
				string? zzimg = XmlHelper.GetBoolAttribute(this.xmlElement, StringDecoder.DecodeString(114372), false) ? null : StringDecoder.DecodeString(114411);
				string? zzDesc = XmlHelper.GetBoolAttribute(this.xmlElement, StringDecoder.DecodeString(114438), false) ? null : StringDecoder.DecodeString(114473);
				System.EventHandler? zEvOpen = XmlHelper.GetBoolAttribute(this.xmlElement, StringDecoder.DecodeString(114372), false) ? null : this.OnOpenClick;
				System.EventHandler? zEvShowHelp = XmlHelper.GetBoolAttribute(this.xmlElement, StringDecoder.DecodeString(114438), false) ? null: this.OnHelpClick;
				
				this.descriptionField = this.AddActionPrompt(
					info.ThirdValue,
					zEvOpen,
					new string[] {zzimg, zzDesc},
					new System.EventHandler[] {zEvOpen, zEvShowHelp}
				);
				this.detailsField = this.AddActionPrompt(
					info.FourthValue,
					zEvOpen,
					new string[] {zzimg, zzDesc},
					new System.EventHandler[] {zEvOpen, zEvShowHelp}
				);
				
				// Builds the summary from the item's entries, with no XML document.
				this.UpdateSummary(info.Entries, null);
			}
		}
		
		/// <summary>
		/// The template comes from an attribute of the picker field; when it is empty, no summary
		/// label is created. The field's Layout expands the template when present, otherwise
		/// ComboBoxRow does.
		/// </summary>
		private void UpdateSummary(
			System.Collections.Hashtable values,
			System.Xml.XmlDocument? document
		)
		{
			string zrif = this.pickerField!.ReadAttribute(StringDecoder.DecodeString(106388), "")!;
			
			if (!string.IsNullOrEmpty(zrif))
			{
				this.summaryLabel = ViewHelpers.CreateSecondaryLabel(this.pickerField!, AlertLevel.Severe);
				this.pickerField!.Item.ApplyStyles(this.summaryLabel, this.ListaParDb, "", this.colView);
				
				string? vb_cont_esp = null;
				if (this.pickerField.Layout != null)
				{
					vb_cont_esp = this.pickerField.Layout!.ExpandTemplate(
						zrif,
						values,
						this.pickerField.Activity,
						document
					);
				}
				else
				{
					vb_cont_esp = ComboBoxRow.ExpandTemplate(
						zrif, values, document
					);
				}
				
				ViewHelpers.SetViewText(this.summaryLabel, vb_cont_esp);
				ViewHelpers.ConfigureTab(this.summaryLabel, this);
				this.RequestLayout();
			}
		}
		
		
		/// <summary>
		/// An empty result from the selector does nothing.
		/// </summary>
		private void OnSelectorItemSelected(object? sender, System.EventArgs e)
		{
			string classeCmdGetValue = this.comboBox!.GetStringResult();
			if (!string.IsNullOrEmpty(classeCmdGetValue))
			{
				ContextInfo? vb_campoval = null;
				// A result without a hyphen, or with a leading minus sign, is parsed as an integer
				// id, and -1 stands for no selection, which clears the built controls. Any other
				// result with a hyphen is parsed as a Guid. int.Parse and the Guid constructor throw
				// on text in any other form.
				if (classeCmdGetValue.IndexOf('-') <= 0)
				{
					int vbinteg = int.Parse(classeCmdGetValue);
					vb_campoval = vbinteg != -1 ? ConfiguredApplication.Instance.Store.GetItem(vbinteg) : null;
				}
				else
				{
					var vb_guid = new System.Guid(classeCmdGetValue);
					vb_campoval = ConfiguredApplication.Instance.Store.GetItem(vb_guid);
				}
				// The height before the rebuild is compared with the height after relayout; only a
				// change makes the owning editor rebind, and the cast requires pickerField to be a
				// ListComboEditor.
				int aw = this.Height;
				
				// Update the control
				this.BuildControls(vb_campoval);
				this.OnLayoutRequested(null);
				
				if (aw != this.Height)
				{
					((ListComboEditor)this.pickerField).Rebind();
				}
			}
		}
		/// <summary>
		/// Copies the link label's text to the clipboard, but only when it is not empty.
		/// </summary>
		private void OnLinkClick(object? sender, System.EventArgs e)
		{
			if (this.linkLabel != null)
			{
				string zvalue = ViewHelpers.GetViewText(this.linkLabel);
				if (!string.IsNullOrEmpty(zvalue))
				{
					Clipboard.CopyText((global::Android.Content.Context)this.pickerField.Activity, zvalue);
				}
			}
		}
		
		/// <summary>
		/// The sender is an action view inside a LabeledField; the parent's LabelText is shared as
		/// a file.
		/// </summary>
		private void OnOpenClick(object? sender, System.EventArgs e)
		{
			var c = sender as global::Android.Views.View;
			
			if (c != null)
			{
				if (c.Parent != null)
				{
					this.OpenLink((LabeledField)c.Parent);
				}
			}
		}
		
		/// <summary>
		/// An empty LabelText shares nothing.
		/// </summary>
		private void OpenLink(LabeledField field)
		{
			
			if (!string.IsNullOrEmpty(field.LabelText))
			{
				App.Files.FileActions.ShareFile(
					field.Context,
					field.LabelText
				);
			}
		}
		
		/// <summary>
		/// Shares the parent LabeledField's LabelText through the view's own context.
		/// </summary>
		private void OnHelpClick(object? sender, System.EventArgs e)
		{
			var c = sender as global::Android.Views.View;
			
			if (c != null)
			{
				if (c.Parent != null)
				{
					string zlink = ((LabeledField)c.Parent).LabelText;
					App.Files.FileActions.ShareFile(this.Context, zlink);
				}
			}
		}
		
		/// <summary>
		/// Returns null for empty text, so BuildControls stores null and PlaceChild skips that
		/// slot.
		/// </summary>
		private LabeledField? AddActionPrompt(
			string text,
			System.EventHandler? clickHandler,
			string[]? actionTexts,
			System.EventHandler[]? actionHandlers
		)
		{
			if (!string.IsNullOrEmpty(text))
			{
				var wb = ViewHelpers.CreateActionPrompt(
					this.pickerField!,
					text,
					clickHandler,
					actionTexts,
					actionHandlers
				);
				ViewHelpers.ConfigureTab(wb, this);
				return wb;
			}
			else
			{
				return null;
			}
		}
		
		/// <summary>
		/// Sets the minimum width, then resizes to the stacked height.
		/// </summary>
		public void SetContentWidth(int width)
		{
			ViewHelpers.SetMinimumWidth(this, width);
			this.OnLayoutRequested(null);
		}
		
		/// <summary>
		/// Keeps the current width and sets the height to the total from GetTotalHeight.
		/// </summary>
		protected void OnLayoutRequested(System.EventArgs? e)
		{
			ViewHelpers.SetSize(this, this.Width, this.GetTotalHeight());
		}
		
		/// <summary>
		/// Stacks in a fixed order: selector, title, description, details, summary, link. For
		/// example, if the selector's bottom is 40 and the scaled bottom padding is 8, the title
		/// starts at 48.
		/// </summary>
		public int GetTotalHeight()
		{
			var maxCalculateSize = this.PlaceChild(comboBox, 0);
			maxCalculateSize = this.PlaceChild(this.titleView, maxCalculateSize);
			maxCalculateSize = this.PlaceChild(this.descriptionField, maxCalculateSize);
			maxCalculateSize = this.PlaceChild(this.detailsField, maxCalculateSize);
			maxCalculateSize = this.PlaceChild(this.summaryLabel, maxCalculateSize);
			maxCalculateSize = this.PlaceChild(this.linkLabel, maxCalculateSize);
			return maxCalculateSize;
		}
		
		/// <summary>
		/// A null child leaves top unchanged. A HostView gets the full width and animates its
		/// height, a LabeledField is sized with scaled right padding, and any other view only gets
		/// a minimum width.
		/// </summary>
		private int PlaceChild(global::Android.Views.View? child, int top)
		{
			// Calculate the actual size
			if (child != null)
			{
				ViewHelpers.SetPosition(child, 0, top);
				if (child is HostView)
				{
					ViewHelpers.SetMinimumWidth(child, this.Width);
					((HostView)child).AnimateToHeight(this.Width);
				}
				else if (child is LabeledField)
				{
					((LabeledField)child).SetMeasuredSize(this.Width, this.pickerField!.ScaleHeight(global::App.Layout.ControlPaddingRight));
				}
				else
				{
					ViewHelpers.SetMinimumWidth(child, this.Width);
				}
				// The next top is this child's bottom plus the scaled bottom padding.
				top = child.Bottom + this.pickerField!.ScaleHeight(global::App.Layout.ControlPaddingBottom);
				
			}
			return top;
		}
		
		/// <summary>
		/// Frees the selector and clears the button handlers of both action prompts; views already
		/// removed are skipped.
		/// </summary>
		internal void ReleaseResources()
		{
			if (this.comboBox != null)
			{
				comboBox.FreeResources();
			}
			
			if (this.detailsField != null)
			{
				detailsField.ClearButtonHandlers();
			}
			
			if (this.descriptionField != null)
			{
				descriptionField.ClearButtonHandlers();
			}
		}
		
		/// <summary>
		/// Call before BuildControls so the titles and summary it creates are styled with these
		/// values.
		/// </summary>
		internal void SetValues(Dictionary<string, string> values, ControlNode.LayoutMargins margins)
		{
			// Sets the dictionary for text content rects
			this.ListaParDb = values;
			this.colView = margins;
		}
	}

	/// <summary>
	/// Applies the uppercase filter once, when the text box is constructed.
	/// </summary>
	public class FlagTextBox: nornedex.Android.UI.TextBox
	{
		bool uppercase;
		
		public FlagTextBox(global::Android.Content.Context context, bool toUppercase) : base(context)
		{
			this.uppercase = toUppercase;
			ViewHelpers.SetUppercaseFilter(this, toUppercase);
		}
	}
}

namespace App
{
	/// <summary>
	/// Carries an item and its selection state; both are set only in the constructor.
	/// </summary>
	public class SelectionEventArgs: System.EventArgs
	{
		ItemGroup item;
		bool isSelected;
		public SelectionEventArgs(ItemGroup item, bool isSelected)
		{
			this.item = item;
			this.isSelected = isSelected;
		}
		
		public ItemGroup Item
		{
			get { return this.item; }
		}
		
		public bool IsSelected
		{
			get { return this.isSelected; }
		}
	}

	public class SortableItem: ItemGroup, System.IComparable
	{
		bool reversed;
		int sortOrder;
		
		public SortableItem()
		{
		}
		
		public bool Reversed
		{
			get { return this.reversed; }
			set { this.reversed = value; }
		}
		
		/// <summary>
		/// Only toggles Reversed; the items argument is not read.
		/// </summary>
		public void Reverse(System.Collections.ObjectModel.Collection<ItemGroup> items)
		{
			this.reversed = !this.reversed;
		}
		
		public int SortOrder
		{
			get { return sortOrder; }
			set { this.sortOrder = value; }
		}

		/// <summary>
		/// The first entry's text, or an empty string when Entries is null or empty.
		/// </summary>
		public string SortKey
		{
			get
			{
				if (this.Entries != null)
				{
					if (this.Entries.Count > 0)
					{
						return this.Entries[0].ToString()!;
					}
				}
				return "";
				
			}
		}
		
		/// <summary>
		/// A null argument returns 1, so this item sorts after null. Two SortableItems compare by
		/// SortKey with string.Compare, and any other type compares as equal.
		/// </summary>
		int System.IComparable.CompareTo(object? obj)
		{
			if (obj == null)
			{
				return 1;
			}
			else
			{
				SortableItem other = obj as SortableItem;
				if (other != null)
				{
					return string.Compare(this.SortKey, other.SortKey);
				}
				else
				{
					return 0;
				}
			}
		}
	}
}
