/*
 * Renders the rows of a CheckableGridView and reorders them on request. Header rows (SortableItem)
 * collapse or expand their group. Entry rows show column cells, attribute buttons, or a row layout
 * described by an XmlDocument entry, with sub-forms, start and new buttons, and images. GetView
 * builds every row from _GridView.Items on each call, and it stores the row position in the view
 * Tag. Click handlers read that Tag back, change Items, the item or the store, and then call
 * RefreshAdapter or NotifyDataSetChanged to redraw. When ShowCommands is on, the move buttons feed
 * View_Click. View_Click combines _ActivePlaneType and _ActiveItem to pick a ChosenButton action.
 * It then reorders rows by rewriting the sort and group numbers held in each item's Title. The
 * adapter also keeps shared state: a bitmap cache, a cached total column weight, the pending
 * delete and action targets, and annotation data loaded once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Xml;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Content;
using Android.App;
using nornedex.Android.UI;
using nornedex.General.Forms;
using nornedex.General.Utilities;
using App.Configuration;
using App.Files;
using Storage;
using Annotation;
using Transfers;

namespace App
{
	/// <summary>
	/// Positions used here are indexes into _GridView.Items. Each row view carries its position in
	/// its Tag, and the handlers use that Tag to find the ItemGroup again.
	/// </summary>
	public class ClickRegisterableAdapter : BaseAdapter
	{
		CheckableGridView _GridView;
		XmlElement _QuizDoc;
		TabNode _form;
		bool _TopLevel;
		bool _ShowCommands;
		/// <summary>
		/// State of the move sequence. moveRank sets Rank, and View_Click moves it to Moving after
		/// the first Select, so the next Select means "place after the active item".
		/// </summary>
		ActivePlaneTypes _ActivePlaneType;
		/// <summary>
		/// Row picked by the last Select click, or null after moveRank. It is the reference point
		/// for target moves, and GetView draws the marker next to it.
		/// </summary>
		ItemGroup _ActiveItem;
		string _TabText;
		bool _UseMicroView;
		/// <summary>
		/// Bitmap cache created lazily by GetimageFromResource, keyed by drawable resource id.
		/// Every row that uses the same drawable gets the same Bitmap instance.
		/// </summary>
		Dictionary<int, Bitmap> _bitMaps;
		/// <summary>
		/// Row whose delete icon was tapped. It is held until DeleteDialog_Click gets the dialog
		/// answer, and is cleared only on a positive answer.
		/// </summary>
		ItemGroup _PendingDelete;
		/// <summary>
		/// Set by the first LoadAnnotations call, even when no annotation source is found, so the
		/// lookup is never retried for this adapter.
		/// </summary>
		bool _AnnotationsLoaded;
		EntryList _AnnotationSource;
		OrderedSection _AnnotationIndex;
		OrderedDictionary _AnnotationMap;
		Dictionary<int, string> _AnnotationCache;
		/// <summary>
		/// Tag of the item whose action icon was tapped. It is passed as the sender to
		/// _ActionHandler once the confirmation dialog is accepted.
		/// </summary>
		object _PendingActionTag;
		EventHandler _ActionHandler;
		/// <summary>
		/// -1 means the sum of the column widths has not been computed yet. GetView computes it
		/// once, and only ResetColumnWeights clears it.
		/// </summary>
		int _TotalColumnWeight = -1;

		/// <summary>
		/// Only stores the arguments. Command mode starts off, and no views are built until the
		/// grid asks for them through GetView.
		/// </summary>
		public ClickRegisterableAdapter(CheckableGridView GridView, XmlElement QuizDoc, TabNode form, bool TopLevel, string TabText, bool UseMicroView)
		{
			_GridView = GridView;
			_QuizDoc = QuizDoc;
			_form = form;
			_TopLevel = TopLevel;
			_ShowCommands = false;
			_TabText = TabText;
			_UseMicroView = UseMicroView;
		}

		public bool ShowCommands
		{
			get
			{
				return _ShowCommands;
			}
			// Turning command mode on resets the move sequence and shows a toast when a form is
			// present. Turning it off leaves _ActivePlaneType and _ActiveItem unchanged, so they
			// are only reset the next time it is turned on.
			set
			{
				_ShowCommands = value;
				if (value)
				{
					moveRank();
					if (_form != null)
					{
						Toast.MakeText(_form.Activity, StringDecoder.DecodeString(140637), ToastLength.Long).Show();
					}
				}
			}
		}
		/// <summary>
		/// Returns the move sequence to its start. The next Select click becomes a move to the top,
		/// and GetView draws the marker above row 0 because no item is active.
		/// </summary>
		public void moveRank()
		{
			_ActivePlaneType = ActivePlaneTypes.Rank;
			_ActiveItem = null;
		}

		public bool TopLevel
		{
			get
			{
				return _TopLevel;
			}
		}

		public bool UseMicroView
		{
			get
			{
				return _UseMicroView;
			}
		}

		public override int Count
		{
			// Reports 0 when Items is null, so the grid draws nothing. The other members index
			// Items without a null check.
			get
			{
				if (_GridView.Items != null)
				{
					return _GridView.Items.Count;
				}
				else
				{
					return 0;
				}
			}
		}

		public string TabText
		{
			get
			{
				return _TabText;
			}
		}

		/// <summary>
		/// True when the list has entries and every one is checked; headers (SortableItem) are
		/// not entries.
		/// </summary>
		public bool AllChecked
		{
			get
			{
				// "any" stays false when the list is empty or holds only headers, so such a list
				// reports false. Example: [header, checked] gives true, and [header, checked,
				// unchecked] returns false at the third row.
				bool any = false;
				foreach (ItemGroup item in _GridView.Items)
				{
					if (!(item is SortableItem))
					{
						if (!item.Checked)
						{
							return false;
						}
						any = true;
					}
				}
				return any;
			}
		}

		/// <summary>
		/// Select-all mode, which the work order list toggles once every entry is checked; its
		/// list clicks are ignored while it is on.
		/// </summary>
		public bool SelectAllEnabled { get; set; }

		/// <summary>
		/// Rows are not looked up through GetItem or GetItemId. Handlers find items by the position
		/// stored in each view Tag.
		/// </summary>
		public override Java.Lang.Object GetItem(int position)
		{
			return null;
		}

		public override long GetItemId(int position)
		{
			return 0;
		}

		/// <summary>
		/// Decodes each resource once per adapter. Later calls return the cached Bitmap, so icons
		/// repeated on many rows share one instance.
		/// </summary>
		public Bitmap GetimageFromResource(Android.Content.Res.Resources resources, int resourceId)
		{
			if (_bitMaps == null)
			{
				_bitMaps = new Dictionary<int, Bitmap>();
			}
			if (!_bitMaps.ContainsKey(resourceId))
			{
				_bitMaps.Add(resourceId, BitmapFactory.DecodeResource(resources, resourceId));
			}
			return _bitMaps[resourceId];
		}

		/// <summary>
		/// Builds a new row view each call and never reuses convertView. Hidden items become empty
		/// layouts. Headers get an icon, a title and a member count. Entries get their cells, and a
		/// marker wrapper is added when command mode needs one.
		/// </summary>
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			// A position past the end of Items is logged and answered with null rather than
			// indexing out of range.
			if (position >= _GridView.Items.Count)
			{
				ViewHelpers.LogInfo(StringDecoder.DecodeString(140801) + position.ToString() + StringDecoder.DecodeString(140854) + _GridView.Items.Count.ToString());
				return null;
			}
			ItemGroup item = _GridView.Items[position];
			LinearLayout convertedView = null;
			// An item the search hides is rendered as an empty LinearLayout, which keeps its slot
			// in the grid while hiding its content.
			bool Hidden = item.IsHidden;
			// Items marked hidden return at once, before any tag or layout parameters are set on
			// the view.
			if (Hidden)
			{
				convertedView = new LinearLayout((Activity)_GridView.Context); //keep space at edge
				convertedView.SetPadding(0, 0, 0, 0);
				return convertedView;
			}
			if (item is SortableItem)
			{
				convertedView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.ListViewQuestionHierarchyTitle, parent, false) as LinearLayout; //keep space at edge
				ImageView IconImage = new ImageView((Activity)_GridView.Context);
				// Reversed picks the collapse-all icon, otherwise the expand-all icon.
				// IconImage_Click flips that state through SortableItem.Reverse.
				int ResourceId = ((SortableItem)item).Reversed ? Resource.Drawable.ListViewQuestionHierarchyCollapseAll : Resource.Drawable.ListViewQuestionHierarchyExpandAll;
				IconImage.SetImageBitmap(GetimageFromResource(parent.Context.Resources, ResourceId));
				IconImage.LayoutParameters = new LinearLayout.LayoutParams(DensityHelper.ToPixels((Activity)_GridView.Context, 0.75F), DensityHelper.ToPixels((Activity)_GridView.Context, 0.75F));
				IconImage.Click += new EventHandler(IconImage_Click);
				convertedView.AddView(IconImage);
				// IconImage_Click reads this Tag to find which header to reverse.
				IconImage.Tag = position;
				TextView ConvertedText = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.xListViewText, parent, false) as TextView;

				// Only string entries are joined, with a decoded separator between them, and other
				// entry types are skipped. Example: entries ["A", selection, "B"] give "A", the
				// separator, then "B".
				string LabelInner = "";
				for (int i = 0; i < item.Entries.Count; i++)
				{
					if (item.Entries[i] is string)
					{
						if (!string.IsNullOrEmpty(LabelInner))
						{
							LabelInner += StringDecoder.DecodeString(5396);
						}
						LabelInner += (item.Entries[i] as string);
					}
				}
				ConvertedText.Text = LabelInner;
				ConvertedText.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
				// A view can have only one parent, so it is detached from any existing parent
				// before AddView.
				if ((ConvertedText.Parent != null) && (ConvertedText.Parent is ViewGroup))
				{
					(ConvertedText.Parent as ViewGroup).RemoveView(ConvertedText);
				}
				convertedView.AddView(ConvertedText);
				TextView NumberText = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.xListViewText, parent, false) as TextView;
				NumberText.Text = string.Format(StringDecoder.DecodeString(140879), ((SortableItem)item).SortOrder);
				NumberText.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
				NumberText.Gravity = GravityFlags.Right;
				NumberText.SetPadding(0, 0, 10, 0);
				convertedView.AddView(NumberText);
				// In command mode the down, up and select buttons are appended after the number.
				// Each createImageView call passes the current ChildCount, so it appends. The
				// WrapContent set on NumberText here is then replaced by the weight-2 parameters,
				// and the title takes 7 of the 9 parts.
				if (_ShowCommands)
				{
					NumberText.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
					// The button Tag holds the ChosenButton value, not the row. View_Click finds
					// the row by walking up to this row layout, whose Tag is set to position near
					// the end of GetView.
					ImageView DownView = createImageView(convertedView, Resource.Drawable.ListViewMoveDown, convertedView.ChildCount, ListViewUpView_Click, ChosenButton.GroupDown, position, 0.6F);
					ImageView UpView = createImageView(convertedView, Resource.Drawable.ListViewMoveUp, convertedView.ChildCount, ListViewUpView_Click, ChosenButton.GroupUp, position, 0.6F);
					ImageView RightView = createImageView(convertedView, Resource.Drawable.ListViewMoveRight, convertedView.ChildCount, ListViewUpView_Click, ChosenButton.Select, position, 0.75F);
					NumberText.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 2); //so number text gets two of the nine parts
					ConvertedText.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 7);
					convertedView.WeightSum = 9;
				}
				// At top level, a header whose Title has no group number is replaced by an empty
				// layout. Its members instead show the owner's title themselves (see the Grouped
				// branch below).
				if (_TopLevel)
				{
					if (GetGroupIndex(position) == -1)
					{
						ViewHelpers.LogInfo(StringDecoder.DecodeString(140890));
						convertedView = new LinearLayout((Activity)_GridView.Context); //need to clear old styles to new ones
						convertedView.SetPadding(0, 0, 0, 0);
					}
				}
			}
			else
			{
				convertedView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.ListViewQuestionHierarchyText, parent, false) as LinearLayout; //keep space at edge
				// Blocking descendant focus keeps the child buttons and images from taking focus.
				convertedView.DescendantFocusability = DescendantFocusability.BlockDescendants;
				LinearLayout TextLayout = convertedView.FindViewById<LinearLayout>(Resource.Id.LinearLayoutText);
				// Owner is the header of this entry's group. It can be null, and then IndexOf
				// gives -1.
				SortableItem owner = _GridView.Items[position].Owner;
				int ownerIndex = _GridView.Items.IndexOf(owner);
				bool Grouped = false;
				// At top level, an entry whose owner header is not shown gets the owner's first
				// entry as a title. An invisible collapse icon is added first so the text lines up
				// with real header rows. Grouped then selects the grouped background.
				if (_TopLevel && (owner != null) && (GetGroupIndex(ownerIndex) == -1))
				{
					ViewGroup labelLayout = convertedView.FindViewById<LinearLayout>(Resource.Id.LinearLayoutLabel);
					ImageView IndentImage = new ImageView((Activity)_GridView.Context);
					int ResourceId = Resource.Drawable.ListViewQuestionHierarchyCollapseAll;
					IndentImage.SetImageBitmap(GetimageFromResource(parent.Context.Resources, ResourceId));
					IndentImage.LayoutParameters = new LinearLayout.LayoutParams(DensityHelper.ToPixels((Activity)_GridView.Context, 0.75F), DensityHelper.ToPixels((Activity)_GridView.Context, 0.75F));
					IndentImage.Visibility = ViewStates.Invisible;
					labelLayout.AddView(IndentImage);

					TextView OwnerTitle = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.ListViewQuestionHierarchyTextTitle, parent, false) as TextView;
					OwnerTitle.Text = (string)owner.Entries[0];
					OwnerTitle.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
					labelLayout.AddView(OwnerTitle);
					Grouped = true;
				}
				bool SkipDetails = false;
				// A member of a collapsed (Reversed) group is hidden. At top level this only
				// applies when the owner has a group number, because ungrouped owners are not
				// drawn and their members must stay visible. The view is still built and is
				// swapped for an empty layout after the column loop.
				if (owner != null && owner.Reversed)
				{
					if ((_TopLevel && GetGroupIndex(ownerIndex) != -1) || !_TopLevel)
					{
						Hidden = true;
						SkipDetails = true;
					}
				}
				if (!SkipDetails)
				{
					ImageView ExpandImage = convertedView.FindViewById<ImageView>(Resource.Id.ImageViewExpand);
					LinearLayout ButtonLayout = convertedView.FindViewById<LinearLayout>(Resource.Id.LinearLayoutButtons);
					// Attributes are reloaded from the store on every render for unselected items.
					// Selected items keep the attributes they already hold.
					if (!item.IsSelected)
					{
						ConfiguredApplication.Instance.Store.LoadItemAttributes(_QuizDoc, item);
					}
					// The expand icon appears only when the item has attributes. When the item is
					// expanded, each attribute becomes a button captioned by its key and tagged
					// with its value, which buttonMeasure_Click passes on. Without attributes, the
					// icon and the button area are removed from the layout.
					if ((item.Attributes != null) && (item.Attributes.Count > 0))
					{
						int ExpandResource = item.IsExpanded ? Resource.Drawable.ListViewQuestionHierarchyItemCollapse : Resource.Drawable.ListViewQuestionHierarchyItemExpand;
						ExpandImage.SetImageBitmap(GetimageFromResource(parent.Context.Resources, ExpandResource));
						ExpandImage.LayoutParameters = new LinearLayout.LayoutParams(DensityHelper.ToPixels((Activity)_GridView.Context, 0.75F), DensityHelper.ToPixels((Activity)_GridView.Context, 0.75F));
						ExpandImage.Click += new EventHandler(ExpandImage_Click);
						ExpandImage.Tag = position;
						ExpandImage.Focusable = false;
						ExpandImage.Clickable = true;
						if (item.IsExpanded)
						{
							List<View> AttributeButtons = new List<View>();
							foreach (KeyValuePair<string, string> attribute in item.Attributes)
							{
								ButtonEx AttributeButton = _form.CreateButton(attribute.Key, new EventHandler(buttonMeasure_Click), ButtonLayout, attribute.Value);
								AttributeButton.Tag = attribute.Value;
								AttributeButtons.Add(AttributeButton);
							}
							_form.CreateHorizontalStack(AttributeButtons.ToArray(), 2, ButtonLayout);
						}
					}
					else
					{
						ExpandImage.Visibility = ViewStates.Gone;
						ButtonLayout.Visibility = ViewStates.Gone;
					}
				}
				// Zebra striping restarts for each group. Example: owner header at 4, row 5 gives
				// offset 1 (odd background), row 6 gives offset 2 (even background). Rows without
				// an owner use their absolute position.
				int RowOffset = (owner != null) ? position - _GridView.Items.IndexOf(owner) : position;
				if (!TopLevel)
				{
					if (RowOffset % 2 == 0)
					{
						convertedView.SetBackgroundColor(Color.White);
						convertedView.SetBackgroundResource(Resource.Drawable.ListViewRowEven);
					}
					else
					{
						convertedView.SetBackgroundResource(Resource.Drawable.ListViewRowOdd);
					}
				}
				else
				{
					convertedView.SetBackgroundResource(Grouped ? Resource.Drawable.ListViewRowGrouped : Resource.Drawable.ListViewRowOdd);
				}
				Collection<ProgressLimit> Columns = _GridView.Columns;
				// The sum is computed once and later used as TextLayout.WeightSum. Example: column
				// widths 30, 50 and 20 give 100, so the first cell gets 30 of 100 parts. Changing
				// Columns needs ResetColumnWeights to be recomputed.
				if (_TotalColumnWeight == -1)
				{
					_TotalColumnWeight = 0;
					for (int i = 0; i < Columns.Count; i++)
					{
						_TotalColumnWeight += Columns[i].Width;
					}
				}
				bool ShowDelete = false;
				// The per-row delete icon is offered only in micro view and only for items that
				// HasDocument accepts. It is drawn on the first row of a custom XML layout.
				if (UseMicroView && HasDocument(item))
				{
					ShowDelete = true;
				}
				// Move buttons go into CommandLayout. A custom layout sets it to null and then to
				// the first row stack it builds.
				LinearLayout CommandLayout = TextLayout;
				bool CustomLayout = false;
				for (int column = 0; column < _GridView.Columns.Count; column++)
				{
					// Columns beyond the item's own entries are treated as empty strings, so they
					// still take their width as blank cells.
					object entry = (column < item.Entries.Count) ? item.Entries[column] : "";
					if (entry is string)
					{
						string CellText = (string)entry;
						// A cell equal to this decoded marker becomes a delete-style action icon,
						// but only when SetActionHandler has installed a handler. Otherwise the
						// marker text is shown as plain text in the last branch.
						if ((CellText == StringDecoder.DecodeString(73701)) && (_ActionHandler != null))
						{
							LinearLayout ActionLayout = new LinearLayout((Activity)_GridView.Context);
							ActionLayout.Orientation = Orientation.Horizontal;
							ActionLayout.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, Columns[column].Width);
							ActionLayout.SetHorizontalGravity(GravityFlags.CenterHorizontal);
							ActionLayout.SetVerticalGravity(GravityFlags.CenterVertical);
							ImageView ActionImage = new ImageView((Activity)_GridView.Context);
							ActionImage.SetImageBitmap(GetimageFromResource(parent.Context.Resources, Resource.Drawable.ListViewDelete));
							ActionImage.LayoutParameters = new LinearLayout.LayoutParams(DensityHelper.ToPixels((Activity)_GridView.Context, 0.75F), DensityHelper.ToPixels((Activity)_GridView.Context, 0.75F));
							ActionImage.SetPadding(2, 2, 5, 2);
							ActionImage.Focusable = false;
							ActionImage.Clickable = true;
							ActionImage.Click += new EventHandler(ActionImage_Click);
							ActionImage.Tag = position;
							DensityHelper.ScaleToDensity(ActionImage, true, true, 0.75F);
							ActionLayout.AddView(ActionImage);
							TextLayout.AddView(ActionLayout);
						}
						else if (CellText == StringDecoder.DecodeString(73714))
						{
							// The done cell keeps its column width even when no tick is drawn, so
							// later columns stay aligned.
							LinearLayout DoneLayout = new LinearLayout((Activity)_GridView.Context);
							DoneLayout.Orientation = Orientation.Horizontal;
							DoneLayout.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, Columns[column].Width);
							DoneLayout.SetHorizontalGravity(GravityFlags.CenterHorizontal);
							DoneLayout.SetVerticalGravity(GravityFlags.CenterVertical);
							// Needs item.Tag to be a Guid; the unboxing cast throws for any other
							// tag type. The tick is drawn only when the default title node
							// validates and its entries report IsQuoted.
							FormXmlProcessor processor = new FormXmlProcessor((Guid)item.Tag);
							string TitleName = ((XmlElement)processor.Configuration.SelectSingleNode(processor.DefaultTitle)).GetAttribute(StringDecoder.DecodeString(63451));
							bool TitleValid = processor.ValidateNode(TitleName).IsQuoted;
							DelimitedList TitleEntries = processor.SelectEntries(TitleName, true, true);
							if ((processor != null) && TitleValid && TitleEntries.IsQuoted)
							{
								ImageView DoneImage = new ImageView((Activity)_GridView.Context);
								DoneImage.SetImageBitmap(GetimageFromResource(parent.Context.Resources, Resource.Drawable.ListViewTick));
								DoneImage.LayoutParameters = new LinearLayout.LayoutParams(DensityHelper.ToPixels((Activity)_GridView.Context, 0.75F), DensityHelper.ToPixels((Activity)_GridView.Context, 0.75F));
								DoneImage.SetPadding(2, 2, 5, 2);
								DoneImage.Focusable = false;
								DoneImage.Clickable = false;
								DoneImage.Tag = position;
								DensityHelper.ScaleToDensity(DoneImage, true, true, 0.75F);
								DoneLayout.AddView(DoneImage);
							}
							TextLayout.AddView(DoneLayout);
						}
						else
						{
							TextView CellView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.ListViewCellText, parent, false) as TextView;
							CellView.Text = CellText;
							CellView.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, Columns[column].Width);
							if ((CellView.Parent != null) && (CellView.Parent is ViewGroup))
							{
								(CellView.Parent as ViewGroup).RemoveView(CellView);
							}
							TextLayout.AddView(CellView);
						}
					}
					else if (entry is XmlDocument)
					{
						// An XmlDocument entry replaces the plain cell row. The document's row
						// nodes are drawn in a vertical stack placed where TextLayout was, and
						// TextLayout is removed from the layout. The break after the try ends the
						// column loop, so later columns are ignored. If an exception is thrown, an
						// error cell with the XML and the exception text is added and the loop
						// continues with the next column.
						XmlDocument LayoutDoc = entry as XmlDocument;
						try
						{
							CustomLayout = true;
							LinearLayout RowsLayout = ViewHelpers.CreateLinearLayout(_form, Orientation.Vertical);
							ViewHelpers.AddViewToParent(RowsLayout, convertedView, convertedView.IndexOfChild(TextLayout));
							TextLayout.Visibility = ViewStates.Gone;
							RowsLayout.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
							CommandLayout = null;
							LinearLayout FormButtons = ViewHelpers.CreateLinearLayout(_form, Orientation.Horizontal);
							FormButtons.SetGravity(GravityFlags.CenterHorizontal);
							int RowCount = 0;
							foreach (XmlElement RowNode in LayoutDoc.SelectNodes(StringDecoder.DecodeString(73746)))
							{
								// Only when the layout document sits in column 1 does its first
								// row get a leading checkbox. That checkbox is built from
								// Entries[0], which must be a SelectionEntry, and has weight 10.
								bool FirstRow = (column == 1) && (RowCount == 0);
								RowCount++;
								LinearLayout RowLayout = ViewHelpers.CreateLinearLayout(_form, Orientation.Horizontal);
								RowLayout.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
								RowLayout.SetGravity(GravityFlags.CenterVertical);
								ViewHelpers.ConfigureTab(RowLayout, RowsLayout);
								List<View> RowViews = new List<View>();
								List<float> RowWeights = new List<float>();
								float TotalWeight = 0F;
								int CellCount = RowNode.SelectNodes(StringDecoder.DecodeString(73757)).Count;
								if (FirstRow)
								{
									RowViews.Add(AddSelectionView(RowLayout, (ItemGroup.SelectionEntry)item.Entries[0], position, true));
									RowWeights.Add(10F);
								}
								// Integer division. Example: 3 cells give 33 each, so the default
								// widths add up to 99. A row with no cells gets 100, although the
								// cell loop then never runs.
								float DefaultWidth = (CellCount > 0) ? 100 / CellCount : 100;
								foreach (XmlElement CellNode in RowNode.SelectNodes(StringDecoder.DecodeString(73757)))
								{
									string CellText = XmlHelper.ReadAttribute(CellNode, StringDecoder.DecodeString(73764), "");
									string CellType = XmlHelper.ReadAttribute(CellNode, StringDecoder.DecodeString(7172), "");
									float CellWidth = XmlHelper.GetFloatAttribute(CellNode, StringDecoder.DecodeString(114750), DefaultWidth);
									// TotalWeight sums only the cell widths. The extra weights of
									// 10 for the checkbox and the delete icon are added to
									// RowWeights but not to this total.
									TotalWeight += CellWidth;
									if (string.IsNullOrEmpty(CellType) || (CellType == StringDecoder.DecodeString(68316)))
									{
										TextView CellView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.ListViewCellText, parent, false) as TextView;
										CellView.Text = CellText;
										ViewHelpers.ConfigureTab(CellView, RowLayout);
										RowViews.Add(CellView);
									}
									else if (CellType == StringDecoder.DecodeString(140971))
									{
										LinkLabel PrimaryLink = ViewHelpers.InflateLinkLabel(_form.Activity);
										ViewHelpers.ConfigureTab(PrimaryLink, RowLayout);
										ViewHelpers.SetViewText(PrimaryLink, CellText);
										PrimaryLink.SetTextColor(convertedView.Resources.GetColor(Resource.Color.LinkText));
										PrimaryLink.SetTypeface(PrimaryLink.Typeface, TypefaceStyle.Bold);
										ViewHelpers.ApplyBackgroundKeepPadding(PrimaryLink, Resource.Drawable.LinkBackground);
										PrimaryLink.Gravity = GravityFlags.Center;
										PrimaryLink.SetPadding(2, 2, 2, 2);
										PrimaryLink.Click += new EventHandler(PrimaryLink_Click);
										RowViews.Add(PrimaryLink);
									}
									else if (CellType == StringDecoder.DecodeString(140978))
									{
										LinkLabel SecondaryLink = ViewHelpers.InflateLinkLabel(_form.Activity);
										ViewHelpers.ConfigureTab(SecondaryLink, RowLayout);
										ViewHelpers.SetViewText(SecondaryLink, CellText);
										SecondaryLink.SetTextColor(convertedView.Resources.GetColor(Resource.Color.LinkText));
										SecondaryLink.SetTypeface(SecondaryLink.Typeface, TypefaceStyle.Bold);
										ViewHelpers.ApplyBackgroundKeepPadding(SecondaryLink, Resource.Drawable.LinkBackground);
										SecondaryLink.Gravity = GravityFlags.Center;
										SecondaryLink.SetPadding(2, 2, 2, 2);
										SecondaryLink.Click += new EventHandler(SecondaryLink_Click);
										RowViews.Add(SecondaryLink);
									}
									else if (CellType.ToLower() == StringDecoder.DecodeString(113560))
									{
										int TemplateId = XmlHelper.GetIntAttribute(CellNode, StringDecoder.DecodeString(127797), -1);
										string SubLabel = XmlHelper.ReadAttribute(CellNode, StringDecoder.DecodeString(140985), "");
										// The sub-form cell overwrites item.Label with its own
										// attribute on every render.
										item.Label = SubLabel;
										// Sub-form views are loaded once per item, using item.Tag
										// parsed as an int document id. They then live on the item
										// across renders.
										if (item.Views == null)
										{
											int DocumentId = int.Parse(item.Tag.ToString());
											item.LoadItems(TemplateId, (WorkOrderActivity)_form.Activity, (CheckedListElement)_form, DocumentId);
										}
										LinearLayout SubViews = new LinearLayout(_form.Activity) { Orientation = Orientation.Vertical };
										SubViews.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
										foreach (View SubView in item.Views)
										{
											// item.Views outlive a single GetView call and may
											// still be attached to an earlier row, so each one is
											// detached before being added here.
											ViewHelpers.RemoveFromParent(SubView);
											SubViews.AddView(SubView);
										}
										// When the flag attribute is set, the first stored id for
										// this document and template is reused, or a new id is
										// made if none exists. The current field values are then
										// saved under that id on every render of the row.
										if (XmlHelper.GetBoolAttribute(CellNode, StringDecoder.DecodeString(141010), false))
										{
											Guid ReferenceId = Guid.Empty;
											List<Guid> References = ConfiguredApplication.Instance.Store.ConfigStore.SelectIds(int.Parse(item.Tag.ToString()), TemplateId);
											if ((References != null) && (References.Count > 0))
											{
												ReferenceId = References[0];
											}
											else
											{
												ReferenceId = ConfiguredApplication.Instance.GetNewGuid(int.Parse(item.Tag.ToString()), TemplateId);
											}
											item.ReferenceId = ReferenceId;
											SaveSubForm(ReferenceId, item);
										}
										RowViews.Add(SubViews);
									}
									else if ((CellType.ToLower() == StringDecoder.DecodeString(141035)) && !IsDocumentStarted(item.Tag))
									{
										XmlDocument StartDocument = ConfiguredApplication.Instance.Store.LoadDocument(int.Parse(item.Tag.ToString()));
										item.Enabled = true;
										ActionButton StartButton = new ActionButton(_form.Activity);
										StartButton.SetPadding(0, 0, 20, 0);
										int StartTemplateId = XmlHelper.GetIntAttribute(CellNode, StringDecoder.DecodeString(127797), -1);
										ViewHelpers.SetImageBitmapIfPresent(StartButton, ViewHelpers.DrawableToBitmap(StartButton.Resources.GetDrawable(Resource.Drawable.ListViewStart)));
										FormButtons.AddView(StartButton);
										// FormButtons is shared by every start and new cell in the
										// row, so it is added to RowViews only once.
										if (!RowViews.Contains(FormButtons))
										{
											RowViews.Add(FormButtons);
										}
										// The click creates a new form id, loads the form items,
										// saves and imports the sub-form, and updates navigation.
										// It then sets the start attribute that IsDocumentStarted
										// looks for and saves the document text. A work-order
										// screen is rebuilt with its collapse states kept; other
										// screens are only redrawn.
										StartButton.Click += (clickSender, clickArgs) =>
										{
											int DocumentId = int.Parse(item.Tag.ToString());
											Guid FormId = ConfiguredApplication.Instance.GetNewGuid(DocumentId, StartTemplateId);
											item.LoadItems(StartTemplateId, (WorkOrderActivity)_form.Activity, (CheckedListElement)_form, DocumentId);
											SaveSubForm(FormId, item);
											ConfiguredApplication.Instance.Store.ImportDocument(FormId, ImportSource.Form, true, -1);
											Navigator.Update(ConfiguredApplication.Instance.AppState);
											XmlElement StateElement = null;
											// If the document did not exist when the row was
											// built, a new one is created with just its root
											// element, so the start attribute has somewhere to go.
											if (StartDocument == null)
											{
												StartDocument = new XmlDocument();
												StateElement = StartDocument.CreateElement(StringDecoder.DecodeString(109944));
												StartDocument.AppendChild(StateElement);
											}
											else
											{
												StateElement = (XmlElement)StartDocument.SelectSingleNode(StringDecoder.DecodeString(109944));
											}
											StateElement.SetAttribute(StringDecoder.DecodeString(75158), StringDecoder.DecodeString(9280));
											item.Enabled = false;
											ConfiguredApplication.Instance.Store.SaveText(DocumentId, StartDocument.OuterXml);
											if (_form.Context is WorkOrderActivity)
											{
												RestoreSortState(position);
												return;
											}
											RefreshAdapter();
										};
									}
									else if ((CellType.ToLower() == StringDecoder.DecodeString(141048)) && !IsDocumentStarted(item.Tag))
									{
										int NewTemplateId = XmlHelper.GetIntAttribute(CellNode, StringDecoder.DecodeString(127797), -1);
										int NewDocumentId = int.Parse(item.Tag.ToString());
										// With no loaded views, the cell shows an add button.
										// Confirming its dialog only loads the form items into
										// item.Views, and the form is shown the next time the row
										// is drawn.
										if (item.Views == null)
										{
											ActionButton NewButton = new ActionButton(_form.Activity);
											NewButton.SetPadding(20, 0, 0, 0);
											ViewHelpers.SetImageBitmapIfPresent(NewButton, ViewHelpers.DrawableToBitmap(NewButton.Resources.GetDrawable(Resource.Drawable.ListViewAdd)));
											FormButtons.AddView(NewButton);
											if (!RowViews.Contains(FormButtons))
											{
												RowViews.Add(FormButtons);
											}
											NewButton.Click += (clickSender, clickArgs) =>
											{
												ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(207825), StringDecoder.DecodeString(123599), DialogTheme.YesNo, DialogKind.Question, DialogOptions.Button1, new EventHandler<DialogClickEventArgs>((dialogSender, dialogArgs) =>
												{
													item.LoadItems(NewTemplateId, (WorkOrderActivity)_form.Activity, (CheckedListElement)_form, NewDocumentId);
												}));
											};
										}
										else
										{
											// With views loaded, the form fields are shown with a
											// save button that runs SaveNewForm. RemoveAllViews
											// clears anything another cell already put into
											// FormButtons, such as a start button.
											LinearLayout FormViews = new LinearLayout(_form.Activity) { Orientation = Orientation.Vertical };
											FormViews.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
											foreach (View FormView in item.Views)
											{
												ViewHelpers.RemoveFromParent(FormView);
												FormViews.AddView(FormView);
											}
											ButtonEx SaveButton = new ButtonEx(_form.Context) { Text = StringDecoder.DecodeString(4936) };
											SaveButton.Click += (clickSender, clickArgs) =>
											{
												SaveNewForm(item, position, NewTemplateId, NewDocumentId);
											};
											FormViews.AddView(SaveButton);
											FormButtons.RemoveAllViews();
											FormButtons.AddView(FormViews);
											if (!RowViews.Contains(FormButtons))
											{
												RowViews.Add(FormButtons);
											}
										}
									}
									else if (CellType == StringDecoder.DecodeString(141061))
									{
										// Annotation images need an XmlListControl form (see
										// LoadAnnotations). item.Tag can be an int document id or
										// a Guid, and whichever it is selects the record lookup
										// used to resolve the image id.
										string AnnotationKey = AnnotationImages.PrimaryTag;
										LoadAnnotations(AnnotationKey);
										if (_AnnotationSource != null)
										{
											string ImageKey = AnnotationImages.SecondaryTag;
											int DocumentId = (item.Tag is int) ? (int)item.Tag : -1;
											Guid DocumentGuid = (item.Tag is Guid) ? (Guid)item.Tag : Guid.Empty;
											Guid ImageId = AnnotationImages.ResolveCachedGuid((DocumentId > 0) ? ConfiguredApplication.Instance.Store.FindRecordById(DocumentId) : ConfiguredApplication.Instance.Store.FindRecordByGuid(DocumentGuid), DocumentId, DocumentGuid, DocumentId, DocumentGuid, _AnnotationMap, ImageKey, _AnnotationCache, AnnotationKey, ConfiguredApplication.Instance.Store);
											string ImagePath = FindImagePath(_AnnotationSource, ImageId);
											if (!string.IsNullOrEmpty(ImagePath))
											{
												ImageView AnnotationImage = ImageViewFactory.CreateImageView(_form.Activity, RowLayout, ImagePath, null, false);
												AnnotationImage.LayoutParameters = new LinearLayout.LayoutParams(DensityHelper.ToPixels((Activity)_GridView.Context, 1.25F), DensityHelper.ToPixels((Activity)_GridView.Context, 1.25F));
												RowViews.Add(AnnotationImage);
											}
										}
									}
									else if (CellType == StringDecoder.DecodeString(141074))
									{
										// File images need an int document id. Each merged file
										// entry is shown as an image loaded from the data
										// directory, using the same file-name scheme as
										// FindImagePath.
										int DocumentId = (item.Tag is int) ? (int)item.Tag : -1;
										if (DocumentId != -1)
										{
											Collection<FileEntry> Files = ConfiguredApplication.Instance.Store.ConfigStore.MergeEntriesByName(StringDecoder.DecodeString(63949), DocumentId);
											if (Files != null)
											{
												foreach (FileEntry file in Files)
												{
													string FileName = Misc.BuildFileName(file.FileName, StringDecoder.DecodeString(3782) + file.Id.ToString());
													string FilePath = Misc.CombinePath(ConfiguredApplication.Instance.DataDirectory, FileName);
													ImageView FileImage = ImageViewFactory.CreateImageView(_form.Activity, RowLayout, FilePath, null, false);
													FileImage.LayoutParameters = new LinearLayout.LayoutParams(DensityHelper.ToPixels((Activity)_GridView.Context, 1.25F), DensityHelper.ToPixels((Activity)_GridView.Context, 1.25F));
													RowViews.Add(FileImage);
												}
											}
										}
									}
									// The width is added for every cell, even when its branch
									// added no view, such as a start cell for a document that has
									// already started.
									RowWeights.Add(CellWidth);
									string Style = XmlHelper.ReadAttribute(CellNode, StringDecoder.DecodeString(694), "");
									if (!string.IsNullOrEmpty(Style))
									{
										// The style is applied to the last view in RowViews. That
										// is the view this cell added, if it added one.
										View StyledView = RowViews[RowViews.Count - 1];
										Dictionary<string, string> Styles = new Dictionary<string, string>();
										StyleParser.AddStyles(Styles, Style);
										ControlNode.LayoutMargins Margins = new ControlNode.LayoutMargins(100F, 0F);
										_form.Item.ApplyStyles(StyledView, Styles, "", Margins);
									}
								}
								// The delete icon is added only to the first row of the custom
								// layout.
								if (ShowDelete && (RowCount == 1))
								{
									ImageView DeleteImage = new ImageView((Activity)_GridView.Context);
									DeleteImage.SetImageBitmap(GetimageFromResource(parent.Context.Resources, Resource.Drawable.ListViewDelete));
									DeleteImage.LayoutParameters = new LinearLayout.LayoutParams(DensityHelper.ToPixels((Activity)_GridView.Context, 0.75F), DensityHelper.ToPixels((Activity)_GridView.Context, 0.75F));
									DeleteImage.Focusable = false;
									DeleteImage.Clickable = true;
									DeleteImage.Click += new EventHandler(DeleteImage_Click);
									DeleteImage.Tag = position;
									DensityHelper.ScaleToDensity(DeleteImage, true, true, 0.75F);
									RowViews.Add(DeleteImage);
									RowWeights.Add(10F);
								}
								RowLayout.WeightSum = TotalWeight;
								// The first stack built becomes CommandLayout, so in command mode
								// the move buttons are appended to the first row.
								LinearLayout Stack = _form.CreateHorizontalStack(RowViews.ToArray(), RowWeights.ToArray(), RowsLayout);
								if (CommandLayout == null)
								{
									CommandLayout = Stack;
								}
							}
						}
						catch (Exception ex)
						{
							TextView ErrorView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.ListViewCellText, parent, false) as TextView;
							ErrorView.Text = StringDecoder.DecodeString(109557) + LayoutDoc.OuterXml + StringDecoder.DecodeString(141085) + ex.ToString();
							ErrorView.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, Columns[column].Width);
							if ((ErrorView.Parent != null) && (ErrorView.Parent is ViewGroup))
							{
								(ErrorView.Parent as ViewGroup).RemoveView(ErrorView);
							}
							TextLayout.AddView(ErrorView);
							continue;
						}
						break;
					}
					else
					{
						AddSelectionView(TextLayout, (ItemGroup.SelectionEntry)entry, position, false);
					}
				}
				// For plain cell rows the weight sum is the cached column total, so each cell's
				// width weight is its share. Example: 30 of 100 is 30% of the row.
				if (!CustomLayout)
				{
					TextLayout.WeightSum = _TotalColumnWeight;
					TextLayout.SetGravity(GravityFlags.CenterVertical);
				}
				// Members of collapsed groups are swapped for an empty layout only after the
				// column loop. The row keeps its slot, but the side effects of building the cells
				// have already happened.
				if (Hidden)
				{
					convertedView = new LinearLayout((Activity)_GridView.Context);
					convertedView.SetPadding(0, 0, 0, 0);
				}
				else if (_ShowCommands)
				{
					// Entry rows use ItemDown, ItemUp and Select. Header rows use GroupDown,
					// GroupUp and Select.
					createImageView(CommandLayout, Resource.Drawable.ListViewMoveDown, CommandLayout.ChildCount, RowCommand_Click, ChosenButton.ItemDown, position, 0.6F);
					ImageView UpView = createImageView(CommandLayout, Resource.Drawable.ListViewMoveUp, CommandLayout.ChildCount, RowCommand_Click, ChosenButton.ItemUp, position, 0.6F);
					ImageView RightView = createImageView(CommandLayout, Resource.Drawable.ListViewMoveRight, CommandLayout.ChildCount, RowCommand_Click, ChosenButton.Select, position, 0.75F);
				}
			}
			// This Tag is how View_Click and other code find the row. Wrapped rows keep it on this
			// inner view, because the outer wrapper has no Tag.
			convertedView.Tag = position;
			convertedView.LayoutParameters = new AbsListView.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
			// The red marker shows where the move sequence stands. With no active item it sits
			// above row 0. With an active header it sits below the last member of that group,
			// where GetGroupItems finds only this row. With an active entry it sits below that
			// entry.
			if (_ShowCommands)
			{
				if (_ActiveItem == null)
				{
					if (position == 0)
					{
						return createCheckViewWithLayout(parent.Context, convertedView, true);
					}
				}
				else if (_ActiveItem is SortableItem)
				{
					if (_ActiveItem == item.Owner)
					{
						if (GetGroupItems((SortableItem)_ActiveItem, position).Count == 1)
						{
							return createCheckViewWithLayout(parent.Context, convertedView, false);
						}
					}
				}
				else if (_GridView.Items.IndexOf(_ActiveItem) == position)
				{
					return createCheckViewWithLayout(parent.Context, convertedView, false);
				}
			}
			return convertedView;
		}

		/// <summary>
		/// Saves the new-form fields as a new document and removes the row. It first checks that
		/// every template field marked by the decoded attribute value has a non-null value in the
		/// matching field of item.Items. A missing value shows a dialog and saves nothing.
		/// </summary>
		private void SaveNewForm(ItemGroup item, int position, int TemplateId, int DocumentId)
		{
			bool Complete = true;
			SettingsDocument2 Template = SettingsDocument2.FromId(TemplateId);
			if (Template != null)
			{
				foreach (XmlElement FieldNode in Template.SelectNodes(StringDecoder.DecodeString(114488)))
				{
					if (FieldNode.GetAttribute(StringDecoder.DecodeString(92910)).ToLower() == StringDecoder.DecodeString(2359))
					{
						// Each matching field in item.Items must be an UploadFieldBase for the
						// cast. A template field with no same-named field in item.Items is not
						// counted as missing.
						foreach (TabNode field in item.Items)
						{
							if (field.Name == FieldNode.GetAttribute(StringDecoder.DecodeString(63451)))
							{
								if (((UploadFieldBase)field).GetValue() == null)
								{
									Complete = false;
								}
								break;
							}
						}
					}
				}
			}
			if (!Complete)
			{
				ConfiguredApplication.BuildDialog(StringDecoder.DecodeString(207920), StringDecoder.DecodeString(207991), StringDecoder.DecodeString(4936), null);
				return;
			}
			Guid FormId = ConfiguredApplication.Instance.GetNewGuid(DocumentId, TemplateId);
			SaveSubForm(FormId, item);
			ConfiguredApplication.Instance.Store.ImportDocument(FormId, ImportSource.Form, false, -1, true);
			Navigator.Update(ConfiguredApplication.Instance.AppState);
			// The row is removed before the redraw. On a work-order screen the selection goes to
			// the row before it, or the view is refreshed when it was row 0.
			_GridView.Items.Remove(item);
			if (_form.Context is WorkOrderActivity)
			{
				if (position > 0)
				{
					RestoreSortState(position - 1);
				}
				else
				{
					((WorkOrderActivity)_form.Context).RefreshView(null, null);
				}
			}
			else
			{
				RefreshAdapter();
			}
			Navigator.Update(ConfiguredApplication.Instance.AppState);
		}

		/// <summary>
		/// Only records the row and asks for confirmation. The delete itself happens in
		/// DeleteDialog_Click.
		/// </summary>
		private void DeleteImage_Click(object sender, EventArgs e)
		{
			if (sender != null)
			{
				int position = (int)(sender as View).Tag;
				ItemGroup item = _GridView.Items[position];
				if (item != null)
				{
					_PendingDelete = item;
					ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(104883), StringDecoder.DecodeString(105051), DialogTheme.YesNo, DialogKind.Question, DialogOptions.Button2, new EventHandler<DialogClickEventArgs>(DeleteDialog_Click));
				}
			}
		}

		/// <summary>
		/// Only a positive answer acts. The item is flagged in the store, removed from Items, and
		/// the count label is updated on searchable lists. On any other answer _PendingDelete stays
		/// set until the next delete click replaces it.
		/// </summary>
		public void DeleteDialog_Click(object sender, DialogClickEventArgs e)
		{
			if (e.Which == (int)DialogButtonType.Positive)
			{
				if (_PendingDelete == null)
				{
					return;
				}
				ConfiguredApplication.Instance.Store.SetTemplateFlag(_PendingDelete, 2, StringDecoder.DecodeString(104053));
				_GridView.Items.Remove(_PendingDelete);
				_PendingDelete = null;
				RefreshAdapter();
				if (_form is SearchableListElement)
				{
					((SearchableListElement)_form).UpdateCountLabel();
				}
			}
		}

		/// <summary>
		/// A Guid tag always counts as having a document. An int tag counts only when the store has
		/// a non-empty page Guid for it. Any other tag, including null, gives false.
		/// </summary>
		private bool HasDocument(ItemGroup item)
		{
			if (item.Tag is Guid)
			{
				return true;
			}
			if (item.Tag is int)
			{
				return ConfiguredApplication.Instance.Store.GetPageGuid((int)item.Tag) != Guid.Empty;
			}
			return false;
		}

		/// <summary>
		/// The tag is parsed as an int, with -1 when it is not numeric. A document counts as
		/// started when its selected node carries the attribute that the start button's click
		/// handler sets.
		/// </summary>
		private bool IsDocumentStarted(object Tag)
		{
			XmlDocument document = null;
			if (Tag != null)
			{
				document = ConfiguredApplication.Instance.Store.LoadDocument(ViewHelpers.ParseIntOrDefault(Tag.ToString(), -1));
			}
			if (document != null)
			{
				if (document.SelectSingleNode(StringDecoder.DecodeString(75127)) != null)
				{
					if (((XmlElement)document.SelectSingleNode(StringDecoder.DecodeString(75127))).HasAttribute(StringDecoder.DecodeString(75158)))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Rebuilds the work-order view while keeping each header's collapse state. Reversed is
		/// recorded per SortKey (the first header with a key wins), the view is refreshed, and the
		/// grid scrolls to position. The states are then written back by key, so every header after
		/// the refresh needs a key that was recorded before, or the dictionary indexer throws.
		/// </summary>
		private void RestoreSortState(int position)
		{
			Dictionary<string, bool> ReversedStates = new Dictionary<string, bool>();
			foreach (ItemGroup group in _GridView.Items)
			{
				if (group is SortableItem)
				{
					if (!ReversedStates.ContainsKey(((SortableItem)group).SortKey))
					{
						ReversedStates.Add(((SortableItem)group).SortKey, ((SortableItem)group).Reversed);
					}
				}
			}
			((WorkOrderActivity)_form.Context).RefreshView(null, null);
			_GridView.SetSelection(position);
			foreach (ItemGroup group in _GridView.Items)
			{
				if (group is SortableItem)
				{
					((SortableItem)group).Reversed = ReversedStates[((SortableItem)group).SortKey];
				}
			}
		}

		/// <summary>
		/// Writes the item's upload fields into the form document for the given id, then saves it.
		/// A missing working document is first initialized from the configured title node's name
		/// attribute.
		/// </summary>
		private void SaveSubForm(Guid DocumentId, ItemGroup item)
		{
			FormXmlProcessor processor = new FormXmlProcessor(DocumentId);
			if (processor.WorkingDocument == null)
			{
				XmlElement TitleNode = (XmlElement)processor.Configuration.SelectSingleNode(StringDecoder.DecodeString(141094));
				processor.Initialize(TitleNode.GetAttribute(StringDecoder.DecodeString(63451)));
			}
			foreach (TabNode field in item.Items)
			{
				string FieldName = field.Name;
				if (!string.IsNullOrEmpty(FieldName))
				{
					// Unnamed fields and the one reserved decoded name are skipped. Only
					// UploadFieldBase fields are written.
					if (FieldName != StringDecoder.DecodeString(2701))
					{
						UploadFieldBase UploadField = field as UploadFieldBase;
						if (UploadField != null)
						{
							// The built XML is copied into a new element named after the field,
							// with its inner XML and attributes, so the stored element name
							// follows the field name.
							XmlElement FieldXml = UploadField.BuildXml(processor.WorkingDocument);
							XmlElement FieldElement = processor.WorkingDocument.CreateElement(FieldName);
							FieldElement.InnerXml = FieldXml.InnerXml;
							foreach (XmlAttribute attribute in FieldXml.Attributes)
							{
								FieldElement.SetAttribute(attribute.Name, attribute.Value);
							}
							string FieldPath = StringDecoder.DecodeString(122353) + FieldName + StringDecoder.DecodeString(2861);
							// The field's configuration node gives the parent section name, and
							// its child gives the sibling name. Together they decide where the
							// element is inserted. A field with no configuration node makes the
							// GetAttribute call fail.
							XmlElement ConfigNode = (XmlElement)processor.Configuration.SelectSingleNode(StringDecoder.DecodeString(122382) + FieldPath + StringDecoder.DecodeString(107664));
							string ParentName = ConfigNode.GetAttribute(StringDecoder.DecodeString(63451));
							string SiblingName = ((XmlElement)ConfigNode.SelectSingleNode(StringDecoder.DecodeString(122415) + FieldPath + StringDecoder.DecodeString(107664))).GetAttribute(StringDecoder.DecodeString(63451));
							if (!(processor.ReadNodeValue(-1, FieldName, 0) is XmlElement))
							{
								processor.GetOrCreateElement(FieldName);
							}
							XmlNode ParentNode = field.OwnerForm.GetOrCreateSection((XmlElement)processor.WorkingDocument.DocumentElement.FirstChild, processor.WorkingDocument, ParentName);
							XmlNode InsertNode = field.OwnerForm.GetOrCreateChild(processor.WorkingDocument.DocumentElement, processor.WorkingDocument, ParentNode, SiblingName);
							field.OwnerForm.ReplaceNode(processor.WorkingDocument.DocumentElement, InsertNode, FieldName, FieldElement, true, processor.WorkingDocument);
						}
					}
				}
			}
			// Setting InnerXml to the root's OuterXml reparses the document from its root element
			// alone, so anything outside the root is not saved.
			processor.WorkingDocument.InnerXml = processor.WorkingDocument.DocumentElement.OuterXml;
			ConfiguredApplication.Instance.Store.SaveDocuments(DocumentId, processor.WorkingDocument, null);
		}

		/// <summary>
		/// In checkbox mode the checkbox is bound to CheckBox_CheckedChange. Otherwise an
		/// ActionButton image is named by combining decoded parts chosen by the entry's Checked and
		/// Expanded flags. Only expanded entries get a click handler, and the height is the grid's
		/// ItemHeight.
		/// </summary>
		private View AddSelectionView(LinearLayout layout, ItemGroup.SelectionEntry entry, int position, bool AsCheckBox)
		{
			if (AsCheckBox)
			{
				CheckBox checkBox = ViewHelpers.CreateCheckBox(_form.Activity);
				ViewHelpers.ConfigureTab(checkBox, layout);
				checkBox.Checked = entry.Checked;
				checkBox.Tag = position;
				ViewHelpers.BindCheckedChange(checkBox, new EventHandler<CompoundButton.CheckedChangeEventArgs>(CheckBox_CheckedChange));
				return checkBox;
			}
			string ExpandedText = StringDecoder.DecodeString(141121);
			string CheckedText = "";
			if (!entry.Expanded)
			{
				ExpandedText = StringDecoder.DecodeString(141130);
			}
			if (!entry.Checked)
			{
				CheckedText = StringDecoder.DecodeString(67916);
			}
			EventHandler ClickHandler = entry.Expanded ? new EventHandler(SelectionButton_Click) : null;
			ActionButton button = ImageViewFactory.CreateImageView(_form.Activity, layout, CheckedText + StringDecoder.DecodeString(141143) + ExpandedText + StringDecoder.DecodeString(141154), ClickHandler, true);
			button.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, _GridView.ItemHeight);
			button.Tag = position;
			DensityHelper.ScaleToDensity(button, true, true, 0.75F);
			return button;
		}

		/// <summary>
		/// Flips item.Checked instead of copying the checkbox's new state, so it stays in step only
		/// while the two start out equal.
		/// </summary>
		private void CheckBox_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			if (sender is CheckBox)
			{
				ItemGroup item = _GridView.Items[(int)((CheckBox)sender).Tag];
				item.Checked = !item.Checked;
			}
		}

		/// <summary>
		/// Looks for annotations only on XmlListControl forms. For those it builds the resolution
		/// index, the map of its entries and an empty id cache that ResolveCachedGuid fills.
		/// </summary>
		private void LoadAnnotations(string AnnotationKey)
		{
			if (!_AnnotationsLoaded)
			{
				_AnnotationSource = (_form is XmlListControl) ? ((XmlListControl)_form).ItemSource : null;
				if (_AnnotationSource != null)
				{
					_AnnotationIndex = AnnotationImages.BuildResolution(_AnnotationSource, AnnotationKey, ConfiguredApplication.Instance.Store);
					_AnnotationMap = _AnnotationIndex.Entries;
					_AnnotationCache = new Dictionary<int, string>();
				}
				_AnnotationsLoaded = true;
			}
		}

		/// <summary>
		/// Linear search through the files of every source entry. It returns the data-directory
		/// path of the first file whose id matches, or null when none matches.
		/// </summary>
		private string FindImagePath(EntryList source, Guid ImageId)
		{
			foreach (ConfigEntry entry in source)
			{
				Collection<FileEntry> Files = ConfiguredApplication.Instance.Store.ConfigStore.MergeEntriesByName(StringDecoder.DecodeString(63949), entry.Id);
				if (Files != null)
				{
					foreach (FileEntry file in Files)
					{
						if (file.Id == ImageId)
						{
							string FileName = Misc.BuildFileName(file.FileName, StringDecoder.DecodeString(3782) + file.Id.ToString());
							return Misc.CombinePath(ConfiguredApplication.Instance.DataDirectory, FileName);
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Link taps do nothing in command mode. Otherwise the link text is appended to a decoded
		/// URI prefix and opened by an intent limited to one decoded package.
		/// </summary>
		private void PrimaryLink_Click(object sender, EventArgs e)
		{
			if (ShowCommands)
			{
				return;
			}
			string LinkText = ViewHelpers.GetViewText(sender as TextView);
			if (!string.IsNullOrEmpty(LinkText))
			{
				Android.Net.Uri uri = Android.Net.Uri.Parse(StringDecoder.DecodeString(141163) + LinkText);
				Intent intent = new Intent(StringDecoder.DecodeString(130056), uri);
				intent.SetPackage(StringDecoder.DecodeString(141204));
				_form.Activity.StartActivity(intent);
			}
		}

		/// <summary>
		/// Same as PrimaryLink_Click except for the URI prefix.
		/// </summary>
		private void SecondaryLink_Click(object sender, EventArgs e)
		{
			if (ShowCommands)
			{
				return;
			}
			string LinkText = ViewHelpers.GetViewText(sender as TextView);
			if (!string.IsNullOrEmpty(LinkText))
			{
				Android.Net.Uri uri = Android.Net.Uri.Parse(StringDecoder.DecodeString(141261) + LinkText);
				Intent intent = new Intent(StringDecoder.DecodeString(130056), uri);
				intent.SetPackage(StringDecoder.DecodeString(141204));
				_form.Activity.StartActivity(intent);
			}
		}

		/// <summary>
		/// Wraps the row in a vertical layout with a red marker line above it (CheckAbove) or below
		/// it. The new wrapper has no Tag, so click handlers still read the position from the row
		/// inside.
		/// </summary>
		private View createCheckViewWithLayout(Context context, LinearLayout convertedView, bool CheckAbove)
		{
			LinearLayout outer = new LinearLayout(context);
			outer.LayoutParameters = new AbsListView.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
			outer.Orientation = Orientation.Vertical;
			LinearLayout checkLayout = new LinearLayout(context);
			checkLayout.LayoutParameters = new AbsListView.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
			checkLayout.Orientation = Orientation.Horizontal;
			TextView checkText = new TextView(context);
			checkText.Text = StringDecoder.DecodeString(141282);
			checkText.SetTextColor(Color.Red);
			checkLayout.AddView(checkText);
			checkLayout.SetGravity(GravityFlags.Center);
			if (CheckAbove)
			{
				outer.AddView(checkLayout);
				outer.AddView(convertedView);
			}
			else
			{
				outer.AddView(convertedView);
				outer.AddView(checkLayout);
			}
			return outer;
		}

		/// <summary>
		/// The position parameter is not stored. The Tag holds the ChosenButton value. An Index
		/// below ChildCount - 1 inserts there and anything else appends. Example: the callers pass
		/// ChildCount, say 3 against 3 children, so they append.
		/// </summary>
		private ImageView createImageView(LinearLayout convertedView, int ResourceId, int Index, EventHandler ButtonLambda, ChosenButton chosenButton, int position, float SizeValueOnTenInchTablet)
		{
			ImageView image = new ImageView(_form.Activity);
			image.SetImageBitmap(GetimageFromResource(convertedView.Context.Resources, ResourceId));
			image.LayoutParameters = new LinearLayout.LayoutParams(DensityHelper.ToPixels((Activity)_GridView.Context, SizeValueOnTenInchTablet), DensityHelper.ToPixels((Activity)_GridView.Context, SizeValueOnTenInchTablet));
			image.Click += ButtonLambda;
			image.Tag = (int)chosenButton;
			image.Focusable = false;
			image.Clickable = true;
			if (Index < convertedView.ChildCount - 1)
				convertedView.AddView(image, Index);
			else
				convertedView.AddView(image);
			return image;
		}

		private void RowCommand_Click(object sender, EventArgs e)
		{
			if (sender != null)
			{
				View_Click(sender as View);
			}
		}

		private void ListViewUpView_Click(object sender, EventArgs e)
		{
			if (sender != null)
			{
				View_Click(sender as View);
			}
		}

		/// <summary>
		/// The button's Tag, up to the first '*', gives the ChosenButton. The row comes from the
		/// nearest ancestor LinearLayout with an integer Tag, checked through the parent, the
		/// grandparent and then further ancestors. Nothing happens when no row is found or when the
		/// row is already the active item.
		/// </summary>
		private void View_Click(View sender)
		{
			int position = ViewHelpers.ParseIntOrDefault(sender.Tag.ToString().Split('*')[0], -1);
			LinearLayout layout = (sender.Parent as LinearLayout);
			int positionLayout = -1;
			if (layout.Tag != null)
			{
				positionLayout = ViewHelpers.ParseIntOrDefault(layout.Tag.ToString(), -1);
			}
			else
			{
				LinearLayout layout2 = layout.Parent as LinearLayout;
				if (layout2.Tag != null)
				{
					positionLayout = ViewHelpers.ParseIntOrDefault(layout2.Tag.ToString(), -1);
				}
				else
				{
					LinearLayout layout3 = layout2;
					do
					{
						layout3 = layout3.Parent as LinearLayout;
						if (layout3 != null)
						{
							if (layout3.Tag != null)
							{
								int ParseAttempt = -1;
								if (int.TryParse(layout3.Tag.ToString(), out ParseAttempt))
								{
									positionLayout = ParseAttempt;
									break;
								}
							}
						}
					}
					while (layout3 != null);
				}
			}
			if (positionLayout != -1)
			{
				ViewHelpers.LogInfo(StringDecoder.DecodeString(141363) + positionLayout.ToString() + StringDecoder.DecodeString(141372) + _ActiveItem?.ToString());
				ChosenButton Chosen = (ChosenButton)position;
				ChosenButton Clicked = Chosen;
				ItemGroup Selected = _GridView.Items[positionLayout];
				if (Selected == _ActiveItem)
				{
					return;
				}
				// Select is translated by the state. Rank gives a move to the top. Moving gives
				// "after the active item's group". Placing gives a target move for headers and
				// Ignore for entries. In this class only Rank and Moving are reached from outside
				// the branches themselves.
				if (Chosen == ChosenButton.Select)
				{
					if (_ActivePlaneType == ActivePlaneTypes.Rank)
					{
						Chosen = (Selected is SortableItem) ? ChosenButton.GroupToTop : ChosenButton.ItemToTop;
						_ActivePlaneType = ActivePlaneTypes.Moving;
					}
					else if (_ActivePlaneType == ActivePlaneTypes.ItemSelect)
					{
						Chosen = (Selected is SortableItem) ? ChosenButton.GroupUp : ChosenButton.ItemUp;
						_ActivePlaneType = ActivePlaneTypes.ItemSelect;
					}
					else if (_ActivePlaneType == ActivePlaneTypes.Moving)
					{
						Chosen = (Selected is SortableItem) ? ChosenButton.GroupAfterTarget : ChosenButton.ItemAfterTarget;
						_ActivePlaneType = ActivePlaneTypes.Moving;
					}
					else if (_ActivePlaneType == ActivePlaneTypes.Placing)
					{
						Chosen = (Selected is SortableItem) ? ChosenButton.MoveToTarget : ChosenButton.Ignore;
						_ActivePlaneType = ActivePlaneTypes.Moving;
					}
				}
				else if (Chosen == ChosenButton.SelectAlternate)
				{
					if (_ActivePlaneType == ActivePlaneTypes.Rank)
					{
						Chosen = (Selected is SortableItem) ? ChosenButton.GroupToBottom : ChosenButton.ItemToBottom;
						_ActivePlaneType = ActivePlaneTypes.Moving;
					}
					else if (_ActivePlaneType == ActivePlaneTypes.ItemSelect)
					{
						Chosen = (Selected is SortableItem) ? ChosenButton.GroupDown : ChosenButton.ItemDown;
						_ActivePlaneType = ActivePlaneTypes.ItemSelect;
					}
					else if (_ActivePlaneType == ActivePlaneTypes.Moving)
					{
						Chosen = (Selected is SortableItem) ? ChosenButton.GroupAfterTarget : ChosenButton.ItemAfterTarget;
						_ActivePlaneType = ActivePlaneTypes.Moving;
					}
					else if (_ActivePlaneType == ActivePlaneTypes.Placing)
					{
						Chosen = (Selected is SortableItem) ? ChosenButton.MoveToTarget : ChosenButton.Ignore;
						_ActivePlaneType = ActivePlaneTypes.Moving;
					}
				}
				int TargetPosition = -1;
				// With no active item, the target actions become MoveToTarget for groups or Ignore
				// for entries, with target 0. The move-to-top results of the Rank state pass
				// through unchanged.
				if (_ActiveItem == null)
				{
					if (Chosen == ChosenButton.GroupToTarget)
					{
						Chosen = ChosenButton.MoveToTarget;
						TargetPosition = 0;
					}
					else if (Chosen == ChosenButton.GroupAfterTarget)
					{
						Chosen = ChosenButton.MoveToTarget;
						TargetPosition = 0;
					}
					else if (Chosen == ChosenButton.ItemToTarget)
					{
						Chosen = ChosenButton.Ignore;
						TargetPosition = 0;
					}
					else if (Chosen == ChosenButton.ItemAfterTarget)
					{
						Chosen = ChosenButton.Ignore;
						TargetPosition = 0;
					}
					string Message = StringDecoder.DecodeString(141399);
					ViewHelpers.LogInfo(Message + ((int)Chosen).ToString() + StringDecoder.DecodeString(141436) + TargetPosition.ToString());
				}
				else
				{
					int ActiveIndex = _GridView.Items.IndexOf(_ActiveItem);
					ViewHelpers.LogInfo(StringDecoder.DecodeString(141473) + ActiveIndex.ToString() + StringDecoder.DecodeString(141512) + ((int)Clicked).ToString());
					if (Chosen == ChosenButton.GroupToTarget)
					{
						Chosen = ChosenButton.MoveToTarget;
						if (_ActiveItem is SortableItem)
						{
							TargetPosition = ActiveIndex;
						}
						else
						{
							TargetPosition = _GridView.Items.IndexOf(_ActiveItem.Owner);
						}
					}
					else if (Chosen == ChosenButton.GroupAfterTarget)
					{
						Chosen = ChosenButton.MoveToTarget;
						// The target is the first header below the active item, skipping its own
						// header. When there is none, the selection is moved to the bottom
						// instead.
						Collection<SortableItem> LaterGroups = GetLaterHeaders(_ActiveItem.Owner, _GridView.Items.IndexOf(_ActiveItem));
						if (LaterGroups.Count > 0)
						{
							TargetPosition = _GridView.Items.IndexOf(LaterGroups[0]);
						}
						else
						{
							Chosen = ChosenButton.GroupToBottom;
						}
					}
					else if ((Chosen == ChosenButton.ItemToTarget) || (Chosen == ChosenButton.ItemAfterTarget))
					{
						if (Chosen == ChosenButton.ItemToTarget)
						{
							if (_ActiveItem is SortableItem)
							{
								TargetPosition = ActiveIndex;
							}
							else
							{
								TargetPosition = _GridView.Items.IndexOf(_ActiveItem.Owner);
							}
							Chosen = ChosenButton.MoveToTarget;
						}
						else if (Chosen == ChosenButton.ItemAfterTarget)
						{
							Chosen = ChosenButton.MoveToTarget;
							Collection<SortableItem> LaterGroups = GetLaterHeaders(_ActiveItem.Owner, _GridView.Items.IndexOf(_ActiveItem));
							if (LaterGroups.Count > 0)
							{
								TargetPosition = _GridView.Items.IndexOf(LaterGroups[0]);
								Chosen = ChosenButton.MoveToTarget;
							}
							else
							{
								Chosen = ChosenButton.GroupToBottom;
							}
						}
						// A grouped entry is split off into its own one-item group so it can move
						// as a group. The new header pushes later rows down by one, so a target
						// below it shifts too. Example: entry at 3, target 6, the header goes in
						// at 3 and the target becomes 7. If the entry cannot be split, its whole
						// group moves from the owner's index.
						if (DetachFromGroup(positionLayout))
						{
							if (positionLayout < TargetPosition)
							{
								TargetPosition++;
							}
						}
						else
						{
							positionLayout = _GridView.Items.IndexOf(Selected.Owner);
						}
					}
					string MoveMessage = StringDecoder.DecodeString(141551);
					ViewHelpers.LogInfo(MoveMessage + ((int)Chosen).ToString() + StringDecoder.DecodeString(141436) + TargetPosition.ToString());
				}
				int NewPosition = -1;
				switch (Chosen)
				{
					case ChosenButton.GroupUp:
						MoveGroupUp(positionLayout);
						break;
					case ChosenButton.ItemUp:
						MoveItemUp(positionLayout);
						break;
					// Moving a group down is done by moving the next header (with its group) up
					// once, past the current group.
					case ChosenButton.GroupDown:
						if (positionLayout >= 0)
						{
							for (int next = positionLayout + 1; next < _GridView.Items.Count; next++)
							{
								if (_GridView.Items[next] is SortableItem)
								{
									MoveGroupUp(next);
									break;
								}
							}
						}
						break;
					// Moving an entry down moves the row below it up. If that row is a header, the
					// row after the header moves up instead, and because it sits directly under
					// its header MoveItemUp moves that whole group.
					case ChosenButton.ItemDown:
						if (positionLayout < _GridView.Items.Count - 1)
						{
							int next = positionLayout + 1;
							if (!(_GridView.Items[next] is SortableItem))
							{
								MoveItemUp(next);
							}
							else
							{
								MoveItemUp(next + 1);
							}
						}
						break;
					case ChosenButton.GroupToTop:
						// Repeats single steps until MoveGroupUp returns 0 (at the top) or -1 (it
						// could not move).
						do
						{
							NewPosition = MoveGroupUp(positionLayout);
							positionLayout = NewPosition;
						}
						while (NewPosition > 0);
						break;
					// Each later header moves up once, carrying its group above the selected one.
					// Example: groups A (selected), B, C give B, C, A.
					case ChosenButton.GroupToBottom:
						{
							SortableItem header = _GridView.Items[positionLayout] as SortableItem;
							foreach (SortableItem LaterHeader in GetLaterHeaders(header, positionLayout))
							{
								int LaterIndex = _GridView.Items.IndexOf(LaterHeader);
								if (LaterIndex != -1)
								{
									MoveGroupUp(LaterIndex);
								}
							}
							break;
						}
					case ChosenButton.ItemToTop:
						if (!DetachFromGroup(positionLayout))
						{
							positionLayout = _GridView.Items.IndexOf(Selected.Owner);
						}
						do
						{
							NewPosition = MoveGroupUp(positionLayout);
							positionLayout = NewPosition;
						}
						while (NewPosition > 0);
						break;
					case ChosenButton.ItemToBottom:
						// Siblings are the contiguous run of the owner's rows starting at the
						// selected row. Each sibling other than the selected row moves up once,
						// past it.
						foreach (ItemGroup Sibling in GetGroupItems(Selected.Owner, positionLayout))
						{
							if (Sibling != Selected)
							{
								int SiblingIndex = _GridView.Items.IndexOf(Sibling);
								if (SiblingIndex != -1)
								{
									MoveItemUp(SiblingIndex);
								}
							}
						}
						break;
					case ChosenButton.MoveToTarget:
						{
							ViewHelpers.LogInfo(StringDecoder.DecodeString(141588) + positionLayout.ToString() + StringDecoder.DecodeString(141647) + TargetPosition.ToString());
							int From = positionLayout;
							int To = TargetPosition;
							// Moving up repeats single group moves until the group reaches To.
							// Moving down instead lifts each later header that lies above To by
							// one step. With From equal to To the click returns early and
							// _ActiveItem is not updated.
							if (From > To)
							{
								do
								{
									ViewHelpers.LogInfo(StringDecoder.DecodeString(141664) + positionLayout.ToString() + StringDecoder.DecodeString(141697) + NewPosition.ToString());
									NewPosition = MoveGroupUp(positionLayout);
									positionLayout = NewPosition;
									ViewHelpers.LogInfo(StringDecoder.DecodeString(141718) + positionLayout.ToString() + StringDecoder.DecodeString(141697) + NewPosition.ToString());
								}
								while (NewPosition > To);
							}
							else if (From < To)
							{
								SortableItem header = _GridView.Items[positionLayout] as SortableItem;
								foreach (SortableItem LaterHeader in GetLaterHeaders(header, positionLayout))
								{
									int LaterIndex = _GridView.Items.IndexOf(LaterHeader);
									if ((LaterIndex != -1) && (LaterIndex < To))
									{
										ViewHelpers.LogInfo(StringDecoder.DecodeString(141749) + LaterIndex.ToString());
										MoveGroupUp(LaterIndex);
										ViewHelpers.LogInfo(StringDecoder.DecodeString(141786) + LaterIndex.ToString());
									}
								}
							}
							else
							{
								return;
							}
							break;
						}
				}
				// Only a Select click makes the clicked row the new reference point for the next
				// target move.
				if (Clicked == ChosenButton.Select)
				{
					_ActiveItem = Selected;
				}
			}
		}

		/// <summary>
		/// Splits a member off when its Title has a group number and its group's SortOrder count is
		/// above 1. A new header with the same first entry and count 1 is inserted before the row,
		/// and the old header's count drops by one. The new header and the item are marked with
		/// group -1, so a top-level view draws the item with its owner's title.
		/// </summary>
		private bool DetachFromGroup(int position)
		{
			if ((GetGroupIndex(position) != -1) && (_GridView.Items[position].Owner.SortOrder > 1))
			{
				ItemGroup item = _GridView.Items[position];
				int SortIndex = GetSortIndex(position);
				SortableItem NewHeader = new SortableItem();
				NewHeader.AddText(item.Owner.Entries[0].ToString());
				NewHeader.SortOrder = 1;
				SortableItem OldHeader = item.Owner;
				OldHeader.SortOrder = OldHeader.SortOrder - 1;
				_GridView.Items.Insert(position, NewHeader);
				NewHeader.Title = item.Title;
				SetGroupIndex(position, -1, position);
				SetSortIndex(position, SortIndex, position);
				SetGroupIndex(position + 1, -1, position + 1);
				item.Owner = NewHeader;
				return true;
			}
			return false;
		}

		/// <summary>
		/// A member below another member of its group gets a sort index one below the row above and
		/// swaps with it. RenumberBefore then lowers all earlier rows by 10 to keep them ahead.
		/// Example: indexes 10, 20, 30, 40 with the last moving up give 0, 10, 29, 30. The first
		/// member of a group moves its whole group up instead. The method returns the new position,
		/// or -1 when nothing moved.
		/// </summary>
		private int MoveItemUp(int position)
		{
			SortableItem owner = _GridView.Items[position].Owner;
			int OwnerIndex = _GridView.Items.IndexOf(owner);
			ViewHelpers.LogInfo(StringDecoder.DecodeString(141819) + OwnerIndex.ToString() + StringDecoder.DecodeString(141860) + position.ToString());
			if (position - OwnerIndex > 1)
			{
				int SortIndex = GetSortIndex(position - 1) - 1;
				SetSortIndex(position, SortIndex, position - 1);
				RenumberBefore(position - 1);
				RefreshAdapter();
				return position - 1;
			}
			if (position - OwnerIndex == 1)
			{
				MoveGroupUp(position - 1);
				return position - 1;
			}
			return -1;
		}

		/// <summary>
		/// Count is exclusive: rows 0 to Count-1 are lowered by 10, and zero or a negative count
		/// changes nothing.
		/// </summary>
		private void RenumberBefore(int Count)
		{
			if (Count > 0)
			{
				for (int i = 0; i < Count; i++)
				{
					int SortIndex = GetSortIndex(i);
					SetSortIndex(i, SortIndex - 10, i);
				}
			}
		}

		/// <summary>
		/// Moves the group at position above the group (or ungrouped row) just before it. Every
		/// member gets the previous row's sort index minus 1 and is moved to TargetIndex+Offset.
		/// Each removal is from an index greater than its insertion point, so the next member stays
		/// at position+Offset. Example: A at 0 with rows 1 and 2, B at 3 with row 4; moving B up
		/// puts it at 0 and 1 and returns 0. Row 0 returns -1.
		/// </summary>
		private int MoveGroupUp(int position)
		{
			SortableItem header = _GridView.Items[position] as SortableItem;
			ViewHelpers.LogInfo(StringDecoder.DecodeString(141879) + position.ToString());
			if (position > 0)
			{
				int SortIndex = GetSortIndex(position - 1) - 1;
				SortableItem PreviousOwner = _GridView.Items[position - 1].Owner;
				int TargetIndex = -1;
				if (PreviousOwner == null)
				{
					TargetIndex = position - 1;
				}
				else
				{
					TargetIndex = _GridView.Items.IndexOf(PreviousOwner);
				}
				Collection<ItemGroup> GroupItems = GetGroupItems(header, position);
				int Offset = 0;
				foreach (ItemGroup GroupItem in GroupItems)
				{
					SetSortIndex(position + Offset, SortIndex, TargetIndex + Offset);
					Offset++;
				}
				RenumberBefore(TargetIndex);
				RefreshAdapter();
				return TargetIndex;
			}
			return -1;
		}

		/// <summary>
		/// Called after every single move step, so loops of moves redraw the grid once per step.
		/// </summary>
		public void RefreshAdapter()
		{
			ViewHelpers.LogInfo(StringDecoder.DecodeString(141932));
			NotifyDataSetChanged();
			_GridView.RequestLayout();
			_GridView.InvalidateViews();
			_GridView.Invalidate();
			ViewHelpers.LogInfo(StringDecoder.DecodeString(141957));
		}

		/// <summary>
		/// Takes the row at position, plus the following rows whose Owner is header, until the
		/// first row with a different owner or the end of the list.
		/// </summary>
		private Collection<ItemGroup> GetGroupItems(SortableItem header, int position)
		{
			Collection<ItemGroup> GroupItems = new Collection<ItemGroup>();
			for (int i = position; i < _GridView.Items.Count; i++)
			{
				if ((i != position) && (_GridView.Items[i].Owner != header))
				{
					break;
				}
				GroupItems.Add(_GridView.Items[i]);
			}
			return GroupItems;
		}

		/// <summary>
		/// Returns every header after position in list order, excluding the given one. Moves can
		/// change indexes, so callers look each header up again with IndexOf.
		/// </summary>
		private Collection<SortableItem> GetLaterHeaders(SortableItem header, int position)
		{
			Collection<SortableItem> Headers = new Collection<SortableItem>();
			for (int i = position + 1; i < _GridView.Items.Count; i++)
			{
				if (_GridView.Items[i] is SortableItem)
				{
					if (_GridView.Items[i] != header)
					{
						Headers.Add((SortableItem)_GridView.Items[i]);
					}
				}
			}
			return Headers;
		}

		/// <summary>
		/// A Title has the form sort_group_rest. Example: "40_2_Pump" gives 40. A title without '_'
		/// or with a non-numeric first part gives -1.
		/// </summary>
		private int GetSortIndex(int position)
		{
			string[] Parts = _GridView.Items[position].Title.Split('_');
			if (Parts.Length > 1)
			{
				return ViewHelpers.ParseIntOrDefault(Parts[0], -1);
			}
			return -1;
		}

		/// <summary>
		/// Same Title form, second part. Example: "40_2_Pump" gives 2. An empty title, no '_', or a
		/// non-numeric part gives -1, which the rest of the class reads as "not grouped".
		/// </summary>
		private int GetGroupIndex(int position)
		{
			string Title = _GridView.Items[position].Title;
			if (!string.IsNullOrEmpty(Title))
			{
				string[] Parts = Title.Split('_');
				if (Parts.Length > 1)
				{
					return ViewHelpers.ParseIntOrDefault(Parts[1], -1);
				}
			}
			return -1;
		}

		/// <summary>
		/// Replaces the text up to the first '_' with SortIndex, joined by a decoded separator.
		/// Example: "40_2_Pump" with 29 gives "29", the separator, then "2_Pump". For entries the
		/// new name is saved to the store, which needs an int Tag. The row then moves to
		/// NewPosition when that differs.
		/// </summary>
		private string SetSortIndex(int position, int SortIndex, int NewPosition)
		{
			ViewHelpers.LogInfo(string.Format(StringDecoder.DecodeString(141978), position, SortIndex, NewPosition));
			string OldTitle = _GridView.Items[position].Title;
			string NewTitle = SortIndex.ToString() + StringDecoder.DecodeString(3782) + OldTitle.Substring(OldTitle.IndexOf('_') + 1);
			ViewHelpers.LogInfo(string.Format(StringDecoder.DecodeString(142093), OldTitle, NewTitle));
			if (!(_GridView.Items[position] is SortableItem))
			{
				ConfiguredApplication.Instance.Store.UpdateName((int)_GridView.Items[position].Tag, NewTitle);
			}
			_GridView.Items[position].Title = NewTitle;
			if (position != NewPosition)
			{
				ItemGroup Moved = _GridView.Items[position];
				_GridView.Items.Remove(Moved);
				_GridView.Items.Insert(NewPosition, Moved);
			}
			return NewTitle;
		}

		/// <summary>
		/// Keeps the first part and the text after the second '_', and replaces the middle with
		/// GroupIndex. Example: "40_2_Pump" with -1 gives "40", separator, "-1", separator, "Pump".
		/// Entries are renamed in the store, and the row moves as in SetSortIndex.
		/// </summary>
		private string SetGroupIndex(int position, int GroupIndex, int NewPosition)
		{
			ViewHelpers.LogInfo(string.Format(StringDecoder.DecodeString(142134), position, GroupIndex, NewPosition));
			string OldTitle = _GridView.Items[position].Title;
			string[] Parts = OldTitle.Split('_');
			string Remainder = OldTitle.Substring(OldTitle.IndexOf('_') + 1);
			string Rest = Remainder.Substring(Remainder.IndexOf('_') + 1);
			string NewTitle = Parts[0] + StringDecoder.DecodeString(3782) + GroupIndex.ToString() + StringDecoder.DecodeString(3782) + Rest;
			ViewHelpers.LogInfo(string.Format(StringDecoder.DecodeString(142093), OldTitle, NewTitle));
			if (!(_GridView.Items[position] is SortableItem))
			{
				ConfiguredApplication.Instance.Store.UpdateName((int)_GridView.Items[position].Tag, NewTitle);
			}
			_GridView.Items[position].Title = NewTitle;
			if (position != NewPosition)
			{
				ItemGroup Moved = _GridView.Items[position];
				_GridView.Items.Remove(Moved);
				_GridView.Items.Insert(NewPosition, Moved);
			}
			return NewTitle;
		}

		/// <summary>
		/// Flips the header's collapse state over the whole list and redraws. GetView then hides or
		/// shows the members from the owner's Reversed flag.
		/// </summary>
		private void IconImage_Click(object sender, EventArgs e)
		{
			if (sender != null)
			{
				int position = (int)(sender as View).Tag;
				SortableItem header = _GridView.Items[position] as SortableItem;
				if (header != null)
				{
					header.Reverse(_GridView.Items);
					NotifyDataSetChanged();
					_GridView.Visibility = ViewStates.Visible;
					_GridView.RequestLayout();
					_GridView.InvalidateViews();
					_GridView.Invalidate();
				}
			}
		}

		/// <summary>
		/// Toggles the item. When it becomes checked and the work-order mode is Random or Both, the
		/// activity applies the selection. _form.Activity must be a WorkOrderActivity for the cast.
		/// </summary>
		private void SelectionButton_Click(object sender, EventArgs e)
		{
			if (sender != null)
			{
				ActionButton button = sender as ActionButton;
				if (button != null)
				{
					int position = (int)button.Tag;
					ItemGroup item = _GridView.Items[position];
					if (item != null)
					{
						item.Checked = !item.Checked;
						if (item.Checked)
						{
							Direction mode = ((WorkOrderActivity)_form.Activity).Mode;
							if ((mode == Direction.Random) || (mode == Direction.Both))
							{
								((WorkOrderActivity)_form.Activity).ApplyItemSelection(item);
							}
						}
						NotifyDataSetChanged();
						_GridView.Visibility = ViewStates.Visible;
						_GridView.RequestLayout();
						_GridView.InvalidateViews();
						_GridView.Invalidate();
					}
				}
			}
		}

		/// <summary>
		/// Toggles the item's expanded state over the list and redraws, so GetView shows or hides
		/// its attribute buttons. Focus is then cleared from the tapped icon.
		/// </summary>
		private void ExpandImage_Click(object sender, EventArgs e)
		{
			if (sender != null)
			{
				View view = sender as View;
				int position = (int)view.Tag;
				ItemGroup item = _GridView.Items[position];
				if (item != null)
				{
					item.ToggleExpanded(_GridView.Items);
					NotifyDataSetChanged();
					_GridView.Visibility = ViewStates.Visible;
					_GridView.RequestLayout();
					_GridView.InvalidateViews();
					_GridView.Invalidate();
					view.Focusable = false;
					view.FocusableInTouchMode = false;
				}
			}
		}

		/// <summary>
		/// The attribute value stored in the button Tag is passed to the activity's
		/// location-permission check. An empty value does nothing.
		/// </summary>
		void buttonMeasure_Click(object sender, EventArgs e)
		{
			if (sender != null)
			{
				string Tag = (string)(sender as View).Tag;
				if (!string.IsNullOrEmpty(Tag))
				{
					_form.Activity.EnsureLocationPermission(Tag);
				}
			}
		}

		/// <summary>
		/// Needs a handler installed through SetActionHandler. The row's Tag is kept until
		/// ActionDialog_Click receives a positive answer.
		/// </summary>
		private void ActionImage_Click(object sender, EventArgs e)
		{
			if ((sender != null) && (_ActionHandler != null))
			{
				int position = (int)(sender as View).Tag;
				ItemGroup item = _GridView.Items[position];
				if (item != null)
				{
					_PendingActionTag = item.Tag;
					ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(142261), StringDecoder.DecodeString(142356), DialogTheme.YesNo, DialogKind.Question, DialogOptions.Button2, new EventHandler<DialogClickEventArgs>(ActionDialog_Click));
				}
			}
		}

		public void ActionDialog_Click(object sender, DialogClickEventArgs e)
		{
			if (e.Which == (int)DialogButtonType.Positive)
			{
				if (_ActionHandler != null)
				{
					_ActionHandler.Invoke(_PendingActionTag, null);
				}
			}
		}

		/// <summary>
		/// Makes the next GetView recompute the total column weight, which is needed after the
		/// grid's Columns change.
		/// </summary>
		internal void ResetColumnWeights()
		{
			_TotalColumnWeight = -1;
		}

		/// <summary>
		/// Without a handler, action markers are drawn as plain text and action icon taps do
		/// nothing.
		/// </summary>
		internal void SetActionHandler(EventHandler handler)
		{
			_ActionHandler = handler;
		}

		/// <summary>
		/// States of the move sequence used by View_Click to interpret Select clicks.
		/// </summary>
		private enum ActivePlaneTypes
		{
			None = 0,
			ItemSelect = 1,
			Rank = 2,
			Moving = 3,
			Placing = 4,
		}

		/// <summary>
		/// Button kinds stored as ints in the move-button Tags. View_Click maps Select and
		/// SelectAlternate onto the concrete moves, and the target values onto MoveToTarget.
		/// </summary>
		private enum ChosenButton
		{
			Invalid = -1,
			None = 0,
			ItemUp = 1,
			ItemDown = 2,
			ItemToTop = 3,
			ItemToBottom = 4,
			GroupUp = 5,
			GroupDown = 6,
			GroupToTop = 7,
			GroupToBottom = 8,
			ItemToTarget = 9,
			ItemAfterTarget = 10,
			GroupToTarget = 11,
			GroupAfterTarget = 12,
			Ignore = 13,
			MoveToTarget = 14,
			Select = 15,
			SelectAlternate = 16,
		}
	}
}
