/*
 * Builds and manages a node's child elements and their on-screen layout. Each Add method creates
 * one element with this node as its owner and the given XML element, appends it to children2 and
 * returns it, so call order sets list order. AlignRows shifts the picker fields sideways as one
 * block, and the refresh methods pass a refresh to every entry of Children and then hide any extra
 * views. ComputeLayout works out anchor, marker and lineOffset from values the Activity has stored
 * and hands them to the first child when that child is a TreeNodeView. The two Notify methods
 * expand or collapse that same first child.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using System.Runtime.CompilerServices;

using Android.Locations;

using Mono.Data.Sqlite;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using System.Collections.ObjectModel;
using Android.Graphics;
using Storage;


namespace App
{
    public partial class ControlNode : DefaultLimits
    {
        /// <summary>
        /// Every Add method below follows the same steps: construct, append to children2, return.
        /// Callers can keep the returned element to set it up further, because the list holds the
        /// same object.
        /// </summary>
        public RangedIntegerEditor AddTextElement(XmlElement node)
        {
            var e = new RangedIntegerEditor(this, node);
            children2.Add(e);
            return e;
        }
        public ComboPreference AddSpacerElement(XmlElement node)
        {
            var e = new ComboPreference(this, node);
            children2.Add(e);
            return e;
        }
        public NumberSetting AddLabelElement(XmlElement node)
        {
            var e = new NumberSetting(this, node);
            children2.Add(e);
            return e;
        }
        public PanelEditor AddImageElement(XmlElement node)
        {
            var e = new PanelEditor(this, node);
            children2.Add(e);
            return e;
        }

        public XmlBackedView AddInputElement(XmlElement node)
        {
            // The extra arguments are fixed here, so every input element gets the same empty
            // string and the same pair of flags.
            var e = new XmlBackedView(this, node, "", true, false);
            children2.Add(e);
            return e;
        }

        /// <summary>
        /// The tree row gets a second XML element, a depth and an expanded flag on top of the
        /// arguments the input element gets. ComputeLayout and the Notify methods only act on a
        /// TreeNodeView that is first in children2.
        /// </summary>
        public TreeNodeView AddRowElement(XmlElement node, XmlElement rowNode, int depth, bool isExpanded)
        {
            var e = new TreeNodeView(this, node, "", true, false, rowNode, depth, isExpanded);
            children2.Add(e);
            return e;
        }
        public TextComboControl AddPanelElement(XmlElement node, int size, string caption, string hint)
        {
            var e = new TextComboControl(this, node, size, caption, hint);
            children2.Add(e);
            return e;
        }
        public SelectionListAdapter AddListElement(XmlElement node, EventHandler<AdapterView.ItemClickEventArgs> itemClick, List<Guid> selectedIds, int count, bool allowMultiple)
        {
            var e = new SelectionListAdapter(this, node, itemClick, selectedIds, count, allowMultiple);
            children2.Add(e);
            return e;
        }
        public ItemListPage AddMenuElement(XmlElement node, FormXmlProcessor processor, EventHandler<AdapterView.ItemClickEventArgs> itemClick, ItemChangedHandler itemChanged)
        {
            var e = new ItemListPage(this, node, processor, itemClick, itemChanged);
            children2.Add(e);
            return e;
        }
        public CheckedListElement AddQueryListElement(XmlElement node, SqliteCommand command, EventHandler<AdapterView.ItemClickEventArgs> itemClick, ComboChangeHandler changeHandler, ItemChangedHandler itemChanged, string firstText, ComboChangeHandler secondHandler, string secondText)
        {
            var e = new CheckedListElement(this, node, command, itemClick, changeHandler, itemChanged, firstText, secondHandler, secondText);
            children2.Add(e);
            return e;
        }
        public OffsetValueItem AddFrameElement(XmlElement node)
        {
            var e = new OffsetValueItem(this, node);
            children2.Add(e);
            return e;
        }

        /// <summary>
        /// The single-handler overloads form a chain: this one passes a null tag, and the tag
        /// overload then passes SwitchState.Off. Each path ends in the four-argument overload,
        /// which creates the element and adds it.
        /// </summary>
        public ButtonGrid AddButtonElement(XmlElement node, EventHandler click)
        {
            return AddButtonElement(node, click, null);
        }
        public ButtonGrid AddButtonElement(XmlElement node, EventHandler click, object tag, SwitchState state)
        {
            var e = new ButtonGrid(this, node, click, tag, state);
            children2.Add(e);
            return e;
        }
        public ButtonGrid AddButtonElement(XmlElement node, EventHandler click, object tag)
        {
            return AddButtonElement(node, click, tag, SwitchState.Off);
        }
        /// <summary>
        /// The handler-array form builds its ButtonGrid directly and does not use the chain above.
        /// </summary>
        public ButtonGrid AddButtonElement(XmlElement node, EventHandler[] handlers)
        {
            var e = new ButtonGrid(this, node, handlers);
            children2.Add(e);
            return e;
        }
        public GalleryView AddSwitchElement(XmlElement node, EventHandler<AdapterView.ItemClickEventArgs> itemClick)
        {
            var e = new GalleryView(this, node, itemClick);
            children2.Add(e);
            return e;
        }
        /// <summary>
        /// The two short overloads chain into the eight-argument form and fill every missing
        /// caption, handler and binding collection with null.
        /// </summary>
        public ViewRenderer AddToggleElement(XmlElement node, bool visible)
        {
            return AddToggleElement(node, visible, null);
        }
        public ViewRenderer AddToggleElement(XmlElement node, bool visible, string caption)
        {
            return AddToggleElement(node, visible, caption, null, null, null, null, null);
        }
        public ViewRenderer AddToggleElement(XmlElement node, bool visible, string caption, EventHandler click, EventHandler secondHandler, EventHandler thirdHandler, EventHandler fourthHandler, Collection<ElementBinding> bindings)
        {
            var e = new ViewRenderer(this, node, caption, click, secondHandler, thirdHandler, fourthHandler, bindings);
            // The visible argument is applied through SetEnabledState before the element is added
            // to children2.
            e.SetEnabledState(visible);
            children2.Add(e);
            return e;
        }
        public SearchPanel AddCursorElement(XmlElement node, SqliteCommand command, ComboChangeHandler changeHandler)
        {
            var e = new SearchPanel(this, node, command, changeHandler);
            children2.Add(e);
            return e;
        }
        public FieldRow AddTitleElement(XmlElement node, string text, bool flag)
        {
            var e = new FieldRow(this, node, text, flag);
            children2.Add(e);
            return e;

        }

        /// <summary>
        /// Runs only on a node that is not a container and whose ResolvedGravity is one of the four
        /// listed MenuItem2 values. It finds the widest PickerFieldBase child, and ties go to the
        /// first one because the test is a strict greater-than. If every field reports width 0,
        /// widest stays null and nothing moves. Example: view width 720, Margin 16, widest 400 with
        /// LeftEdge 16 gives freeSpace 720-32-400=288 and offset 16+144-16=144.
        /// </summary>
        public void AlignRows()
        {
            if (!IsContainer)
            {
                if (ResolvedGravity == MenuItem2.Expanded || ResolvedGravity == MenuItem2.Collapsed || ResolvedGravity == MenuItem2.Selected || ResolvedGravity == MenuItem2.Focused)
                {
                    int maxWidth = 0;
                    PickerFieldBase widest = null;
                    foreach (var e in children2)
                    {
                        if (e is PickerFieldBase)
                        {
                            var field = (PickerFieldBase)e;
                            if (field.TotalWidth > maxWidth)
                            {
                                maxWidth = field.TotalWidth;
                                widest = field;
                            }
                        }
                    }


                    if (widest != null)
                    {
                        // The free space is the view width minus a margin on each side minus the
                        // widest field. When it is zero or negative, the fields are left where
                        // they are.
                        int freeSpace = ViewHelpers.GetWidth(View) - 2 * App.Layout.Margin - maxWidth;
                        if (freeSpace > 0)
                        {
                            // One offset is applied to every picker, which keeps their relative
                            // positions. Only the widest field is known to end up centered between
                            // the margins.
                            int offset = App.Layout.Margin + freeSpace / 2 - widest.LeftEdge;
                            foreach (var e in children2)
                            {
                                if (e is PickerFieldBase)
                                {
                                    var field = (PickerFieldBase)e;
                                    field.OffsetHorizontally(offset);
                                }
                            }
                        }
                    }
                }
            }
        }



        /// <summary>
        /// The loop starts at index 1, so the first child is skipped. Each child is cast to
        /// TabNode, and a child of any other type would throw.
        /// </summary>
        internal void UpdateFollowingChildren()
        {
            for (int i = 1; i < Children.Count; i++)
            {
                ((TabNode)Children[i]).Refresh(false);
            }
        }

        internal void RefreshLayout()
        {
            RefreshAll(false);
        }

        internal void ForceRefresh()
        {
            RefreshAll(true);
        }

        /// <summary>
        /// Each child gets the force flag. The views in addedViews are hidden only after every
        /// child has been refreshed.
        /// </summary>
        private void RefreshAll(bool force)
        {

            foreach (TabNode e in Children)
            {
                e.Refresh(force);
            }
            if (addedViews != null)
            {
                foreach (var _view in addedViews)
                {
                    ViewHelpers.SetViewVisible(_view, false);
                }
            }
        }



        /// <summary>
        /// Detaches the views of every child and does nothing else, so no refresh follows on its
        /// own.
        /// </summary>
        public void ResetAll()
        {
            foreach (TabNode e in Children)
            {
                e.DetachViews();
            }
        }


        /// <summary>
        /// With reset set, all three values go to zero. Otherwise anchor always takes baseSize, and
        /// ordinal chooses between the two branches below.
        /// </summary>
        internal void ComputeLayout(bool reset)
        {
            if (reset)
            {
                anchor = 0;
                marker = 0;
                lineOffset = 0;

            }
            else
            {
                // Marker starts equal to anchor. Any UploadFieldBase child whose stored string
                // equals label sets marker to 0 and lineOffset to initialPosition. The loop does
                // not break, but every match writes the same values.
                if (ordinal == -1)
                {
                    anchor = baseSize;
                    marker = anchor;
                    lineOffset = 0;
                    foreach (TabNode e in Children)
                    {
                        if (e is UploadFieldBase)
                        {
                            if (Activity.ReadString(e.Name, 0, -1) == label)
                            {
                                marker = 0;
                                lineOffset = initialPosition;
                            }
                        }
                    }
                }
                else
                {
                    // Marker adds up the stored integers of the UploadFieldBase children. Example:
                    // stored values 2, 3 and 4 give marker 9. A child whose stored value is 0 and
                    // whose attribute equals ordinal sets marker back to 0 and ends the loop, so
                    // any such match gives 0.
                    anchor = baseSize;
                    marker = 0;
                    lineOffset = 0;
                    foreach (TabNode e in Children)
                    {
                        if (e is UploadFieldBase)
                        {
                            int index = Activity.ReadInt(e.Name, 0, -1);
                            if (index == 0)
                            {
                                if (e.GetIntAttribute(StringDecoder.DecodeString(164836), -1) == ordinal)
                                {
                                    marker = 0;
                                    break;
                                }
                            }
                            marker += index;
                        }
                    }

                }
            }

            // The values are handed on only when the first child is a TreeNodeView. In every case
            // they stay in this node's fields.
            if (children2.Count > 0)
            {
                if (children2[0] is TreeNodeView)
                {
                    ((TreeNodeView)children2[0]).UpdateCountText(marker, anchor, lineOffset, baseSize);
                }
            }
        }


        /// <summary>
        /// IsFirstChildActive is used as the reset flag, so an active first child zeroes all three
        /// values.
        /// </summary>
        internal void ComputeLayout()
        {
            ComputeLayout(IsFirstChildActive);

        }



        /// <summary>
        /// An empty or null children2 returns at once, and a first child of any other type is
        /// ignored.
        /// </summary>
        internal void NotifyFirstChildBefore()
        {
            if (children2 == null || children2.Count == 0) return;
            var first = children2[0] as TreeNodeView;
            if (first != null) first.Expand();
        }

        internal void NotifyFirstChildAfter()
        {
            if (children2 == null || children2.Count == 0) return;
            var first = children2[0] as TreeNodeView;
            if (first != null) first.Collapse();
        }

        /// <summary>
        /// The constructor stores its first argument in Left and its second in Width.
        /// </summary>
        public class LayoutMargins
        {
            public float Left;
            public float Width;

            public LayoutMargins(float horizontal, float vertical)
            {
                Left = horizontal;
                Width = vertical;
            }
        }
    }
}
