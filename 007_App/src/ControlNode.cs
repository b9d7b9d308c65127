using System;
using System.Collections.ObjectModel;
using System.Xml;
using Android.Views;
using App.Configuration;
using Storage;

namespace App
{
	/// <summary>
	///     Container node of a form, creating its own row and laying out
	///     its child nodes below each other.
	/// </summary>
	public partial class ControlNode : DefaultLimits
	{
		private int halfHeight;
		private int initialPosition;
		private int lineOffset;
		private string label;
		private int ordinal;
		private Collection<View> addedViews;
		private int baseSize = -1;
		private int anchor = -1;
		private int marker = -1;
		private Collection<View> pendingViews = new Collection<View>();

		/// <summary>
		///     Ctor allowing caller to specify its own XML node
		/// </summary>
		/// <param name="owner">Parent node of this node</param>
		/// <param name="node">XML node for control</param>
		public ControlNode(
			ConfigurableNode owner,
			XmlElement node)
				: this(
					owner,
					node,
					MenuItem2.File)
		{ }

		/// <summary>
		///     Ctor allowing caller to specify mode
		/// </summary>
		/// <param name="owner">Parent node of this node</param>
		/// <param name="mode">Mode of instance</param>
		public ControlNode(
			ConfigurableNode owner,
			MenuItem2 mode)
				: this(
					owner,
					null,
					mode)
		{ }

		/// <summary>
		/// Main constructor. When node is null, gravity comes from mode and all XML-backed fields
		/// keep their defaults as far as the attribute readers return them.
		/// </summary>
		public ControlNode(
			ConfigurableNode owner,
			XmlElement node,
			MenuItem2 mode)
		{
			parent = owner;
			xmlElement = node;
			if (node != null)
			{
				// Gravity attribute falls back to the parent's resolved gravity, so a node without
				// it inherits the parent's setting.
				gravity = (MenuItem2)GetIntAttribute(
					StringDecoder.DecodeString(117989),
					(int)parent.ResolvedGravity);
			}
			else
			{
				gravity = mode;
			}
			// Runs after parent is set, because View reads the parent section's container view.
			ComputeHalfHeight();

			children2 = new Collection<ConfigurableNode>();
			InitializeState();
			baseSize = GetIntAttribute(StringDecoder.DecodeString(162613), -1);
			label = ReadAttribute(StringDecoder.DecodeString(108298), "");
			initialPosition = GetIntAttribute(StringDecoder.DecodeString(165395), 0);
			ordinal = GetIntAttribute(StringDecoder.DecodeString(160298), -1);
			// Anchor and marker both start at the limit read from the XML, so all three are -1
			// when the attribute is absent.
			anchor = baseSize;
			marker = anchor;
			// Position starts at the initial position attribute, which defaults to 0.
			lineOffset = initialPosition;
		}

		#region [ -- Public properties -- ]

		/// <summary>
		///     Retrieves the limit read from the node's XML
		/// </summary>
		public int Limit
		{
			get { return baseSize; }
		}

		/// <summary>
		///     Retrieves the anchor of this node
		/// </summary>
		public int Anchor
		{
			get { return anchor; }
		}

		/// <summary>
		///     Retrieves the marker of this node
		/// </summary>
		public int Marker
		{
			get { return marker; }
		}

		/// <summary>
		///     Current position of this node
		/// </summary>
		public int Position
		{
			get { return lineOffset; }
			set { lineOffset = value; }
		}

		/// <summary>
		///     Label of this node
		/// </summary>
		public string Label
		{
			get { return label; }
			set { label = value; }
		}

		/// <summary>
		///     Ordinal of this node
		/// </summary>
		public int Ordinal
		{
			get { return ordinal; }
			set { ordinal = value; }
		}

		#endregion

		#region [ -- Public methods -- ]

		/// <summary>
		///     Resets the values of all upload fields among the children
		///     that the filter allows, except for the filter's source.
		/// </summary>
		/// <param name="filter">Filter deciding which children to reset</param>
		public void RefreshChildren(ItemFilter filter)
		{
			// Every child is cast to TabNode, so a child of another type throws
			// InvalidCastException.
			foreach (ConfigurableNode idx in Children)
			{
				TabNode tab = (TabNode)idx;
				// The filter's source child is skipped and keeps its value.
				if (!ReferenceEquals(tab, filter.Source))
				{
					UploadFieldBase field = idx as UploadFieldBase;

					// Only upload fields whose name passes the filter are reset; other children
					// are left untouched.
					if (field != null
					    && filter.IsAllowed(tab.Name))
					{
						field.ResetValue();
					}
				}
			}
		}

		/// <summary>
		///     Half the width of the view of this node
		/// </summary>
		public int HalfHeight
		{
			get { return halfHeight; }
		}

		/// <summary>
		///     Recalculates half the width of the view of this node
		/// </summary>
		public void ComputeHalfHeight()
		{
			// Integer division truncates, so a width of 101 gives 50.
			halfHeight = ViewHelpers.GetWidth(View) / 2;
		}

		/// <summary>
		///     Retrieves the parent of this node as a form section
		/// </summary>
		public FormSection Configuration
		{
			// Throws InvalidCastException if the parent is not a FormSection.
			get { return (FormSection)parent; }
		}

		/// <summary>
		///     Returns the container view of the parent section
		/// </summary>
		public override View View
		{
			get
			{
				return Configuration.ContainerView;
			}
		}


		/// <summary>
		///     Returns the index of this node among the siblings
		///     sharing its name
		/// </summary>
		/// <returns>The index among siblings</returns>
		public int FindSiblingIndex()
		{
			int retVal = 0;
			// Every sibling in the section is cast to ControlNode, so other node types in the list
			// throw.
			foreach (ControlNode idx in Configuration.Children)
			{
				if (idx.Name == Name)
				{
					if (ReferenceEquals(idx, this))
						return retVal;
					retVal++;
				}
			}
			// Reached only when this node is not among the siblings; the result is then the count
			// of same-named siblings.
			return retVal;
		}

		/// <summary>
		///     Returns true if this node acts as a container
		/// </summary>
		public bool IsContainer
		{
			get
			{
				if (ResolvedGravity == MenuItem2.Print ||
				    ResolvedGravity == MenuItem2.Settings ||
				    ResolvedGravity == MenuItem2.Share ||
				    ResolvedGravity == MenuItem2.Account)
					return true;
				return false;
			}
		}

		/// <summary>
		///     Creates the row of this node, restores its saved state and
		///     adds a button for each child node that has content.
		/// </summary>
		/// <param name="expand">If children should be created</param>
		/// <param name="level">The current level</param>
		/// <param name="visited">If the node has been visited before</param>
		/// <param name="entries">Entries supplying the row text per level, if any</param>
		/// <param name="isMain">If this is the initial node</param>
		public void RenderElement(
			bool expand,
			int level,
			bool visited,
			EntryList entries,
			bool isMain)
		{
			string source = GetAttributeText(StringDecoder.DecodeString(2305), "");
			TreeNodeView row = null;
			if (!String.IsNullOrEmpty(source)) {
				// A row is built either when the source differs from this particular value or when
				// entries are supplied.
				if (source != StringDecoder.DecodeString(162598) || entries != null) {
					XmlElement rowElement = FindElement(StringDecoder.DecodeString(153820));
					string text;
					// Entries supply the text only for levels they cover; beyond their count the
					// text falls back to source plus a level suffix.
					if (entries != null && level < entries.Count) {
						text = entries[level].Name;
					} else {
						string suffix = "";
						if (level != 0)
							suffix = StringDecoder.DecodeString(66374) + (level + 1).ToString() + StringDecoder.DecodeString(66379);
						text = String.Format(StringDecoder.DecodeString(9015), source, suffix);
					}
					rowElement.SetAttribute(
						StringDecoder.DecodeString(68316),
						Documents != null ? Documents.ExpandTemplate(text, null, Activity, null) : text);
					rowElement.SetAttribute(StringDecoder.DecodeString(117808), StringDecoder.DecodeString(117829));
					rowElement.SetAttribute(StringDecoder.DecodeString(159772), StringDecoder.DecodeString(9280));

					// Rows are added directly when any of these flags is set or the limit is
					// positive.
					if (GetBoolAttribute(StringDecoder.DecodeString(108715), false)
					    || GetBoolAttribute(StringDecoder.DecodeString(108634), false)
					    || GetBoolAttribute(StringDecoder.DecodeString(63583), false)
					    || GetIntAttribute(StringDecoder.DecodeString(162613), -1) > 0) {
						row = AddRowElement(rowElement, xmlElement, level, isMain);
					} else if (XmlHelper.GetBoolAttribute(xmlElement, StringDecoder.DecodeString(108841), false)) {
						row = AddRowElement(rowElement, xmlElement, level, isMain);
					} else if (!visited) {
						rowElement.SetAttribute(StringDecoder.DecodeString(107904), StringDecoder.DecodeString(9280));
						AddInputElement(rowElement);
					} else {
						// On later visits the XML element is marked before the row is built, so
						// AddRowElement sees the attribute.
						xmlElement.SetAttribute(StringDecoder.DecodeString(108783), StringDecoder.DecodeString(2359));
						row = AddRowElement(rowElement, xmlElement, level, isMain);
					}
				}
			}

			/*
			 * Restoring saved state of the row, if any
			 */
			XmlDocumentActivity documentActivity = Activity as XmlDocumentActivity;
			// State restore and layout only happen inside an XmlDocumentActivity.
			if (documentActivity != null) {
				object state = documentActivity.HandlerContext.FindNodeElement(Configuration.Level, Name, level);
				// Saved state wins over the default checked flag; the default applies only when
				// nothing was saved.
				if (state is XmlElement) {
					if (row != null)
						row.ApplyElementState((XmlElement)state);
				} else if (state == null && row != null) {
					if (GetBoolAttribute(StringDecoder.DecodeString(108456), false))
						row.SetCheckedState(true);
				}
				// Layout is recomputed after state restore so that checked state can affect it.
				ComputeLayout();
			}

			/*
			 * Processing children of this node
			 */
			foreach (XmlNode idx in xmlElement.SelectNodes("*")) {
				// Only child elements are taken, so comments and text nodes inside the element
				// are skipped.
				TabNode child = ParseElement((XmlElement)idx, expand, level);
				// Buttons are added only when expanding and the child was parsed.
				if (child != null && expand) {
					if (child.HasContent) {
						XmlElement newEvent = FindElement(StringDecoder.DecodeString(162646));
						newEvent.SetAttribute(
							StringDecoder.DecodeString(68316),
							XmlHelper.GetAttributeText(
								(XmlElement)idx,
								StringDecoder.DecodeString(160599),
								StringDecoder.DecodeString(162659),
								nornedex.General.Forms.ConfiguredApplication.Instance.AppSettingValue));
						newEvent.SetAttribute(StringDecoder.DecodeString(117808), StringDecoder.DecodeString(117829));
						foreach (XmlAttribute idxAtt in child.Element.SelectNodes(StringDecoder.DecodeString(162674)))
							newEvent.SetAttribute(idxAtt.Name, idxAtt.Value);
						// The button element carries the child's full XML, which OnItemViewClick
						// can read later.
						newEvent.InnerXml = idx.OuterXml;
						AddButtonElement(newEvent, new EventHandler(OnItemViewClick));
					}
				}
			}
		}

		/// <summary>
		///     Lays out the children below each other, starting at the given level
		/// </summary>
		/// <param name="x">X value</param>
		/// <param name="y">Y value</param>
		/// <param name="level">Index of first child to lay out</param>
		public void UpdateLayout(int x, int y, int level)
		{
			// Sanity checking
			if (level < 0) level = 0;

			// Iterating through children
			for (int idx = level; idx < children2.Count; idx++) {
				TabNode child = (TabNode)children2[idx];

				// Children whose condition fails are hidden but not placed, and do not advance x.
				if (!child.IsConditionMet) {
					child.SetEnabledState(false);
				} else {
					if (child.State == NodeState.AlwaysVisible) {
						child.SetEnabledState(true);
					} else {
						bool shown = false;
						// The first child is never shown by this rule; later children are shown
						// while the first child's checkbox is unchecked or it is collapsed, and
						// hidden again once it is checked or expanded.
						if (idx > 0) {
							TreeNodeView first = Children[0] as TreeNodeView;
							if (first != null && first.HasCheckBox && !first.IsChecked) {
								child.SetEnabledState(true);
								shown = true;
							}
						}
						if (!shown && idx > 0) {
							TreeNodeView first = Children[0] as TreeNodeView;
							if (first != null && first.Expandable && !first.Expanded) {
								child.SetEnabledState(true);
							} else if (first != null && (first.HasCheckBox || first.Expandable)) {
								child.SetEnabledState(false);
							}
						}
					}
					child.LayoutItem(x, y);
					// x is set from the child's width, not added to, so each placed child starts
					// at the previous child's width plus spacing; y never changes.
					x = child.Width + global::App.Layout.Spacing;
				}
			}
		}

		/// <summary>
		///     Lays out all children below each other
		/// </summary>
		/// <param name="x">X value</param>
		/// <param name="y">Y value</param>
		public void UpdateLayout(int x, int y)
		{
			UpdateLayout(x, y, 0);
		}

		#endregion
	}
}
