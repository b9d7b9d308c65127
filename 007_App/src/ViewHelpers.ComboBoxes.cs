/*
 * Static helpers that connect form nodes to Android widgets. Factory methods build controls from
 * the owning form's Context, and combo box helpers read and change item collections.
 * ConfigureComboBox installs an adapter whose labels come from ResolveItemLabel. Tab helpers
 * append pages to a TabbedActivity2, and drawing helpers build a new Paint for each call before
 * drawing on a Canvas. The one shared state is attachedHolders: OnViewAttached fills it, and
 * AttachEventHandler reads it, falling back to ViewHolder.Create for views that have no entry yet.
 */
using App.Configuration;
using Storage;
using Annotation;
namespace App {
    using global::Android.Views;
    using global::nornedex.Android.UI;
    using global::nornedex.General.Forms;
    using global::Android.Widget;
    using global::nornedex.General;
    using global::Android.Graphics;
    using global::Android.Content;
    using global::Android.App;
    using global::System;
    using global::Android.Runtime;
    using global::System.Threading;
    using global::System.Xml;
    using global::System.Collections.Generic;
    using global::System.IO;
    using global::System.Collections.ObjectModel;

    public partial class ViewHelpers {
        /// <summary>
        /// Each call builds a new control on the Context of the form that owns the node; no
        /// instance is cached or reused.
        /// </summary>
        public static MonthYearPicker WrapAppContext(ControlNode node) {
            return new MonthYearPicker(node.OwnerForm.Context);
        }

        public static TimeSpanEditor WrapHostContext(ControlNode node) {
            return new TimeSpanEditor(node.OwnerForm.Context);
        }

        public static TimerView WrapPageContext(ControlNode node) {
            return new TimerView(node.OwnerForm.Context);
        }

        public static SeekBarRow WrapViewContext(ControlNode node) {
            return new SeekBarRow(node.OwnerForm.Context);
        }

        internal static Android.Views.View CreateXmlView(ControlNode node, System.Xml.XmlElement element, int width, int height) {
            // The XML element and the node's activity go to the SignatureView constructor, and the
            // form's Context is cast to an Android Context for it.
            return new SignatureView((Android.Content.Context)node.OwnerForm.Context, element, node.Activity);
        }

        /// <summary>
        /// Adds a menu item with the given text to the view's menu, creating the menu when the view
        /// has none yet.
        /// </summary>
        internal static void AttachEventHandler(Android.Views.View view, string eventName, System.EventHandler handler) {
            ViewHolder holder;
            // The null check comes first because ConditionalWeakTable rejects a null key, so a
            // null view goes straight to ViewHolder.Create.
            if (view == null || !attachedHolders.TryGetValue(view, out holder)) {
                holder = ViewHolder.Create(view);
            }
            // ViewHolder.Create may yield null, and in that case the handler is not added
            // anywhere.
            if (holder != null) {
                holder.AddItem(eventName, handler);
            }
        }

        /// <summary>
        /// SetVisible(false) hides the activity's window without finishing the activity.
        /// </summary>
        internal static void HideActivity(LocationActivity activity) {
            ((Android.App.Activity)activity).SetVisible(false);
        }

        internal static int GetItemCount(nornedex.Android.UI.ComboBox comboBox) {
            return comboBox.Items.Count;
        }

        internal static void AddItem(nornedex.Android.UI.ComboBox comboBox, object item) {
            comboBox.Items.Add(item);
        }

        public static string ResolveItemLabel(object item, string fieldName) {
            // Only ConfigEntry items get a label; every other item type, and every unrecognised
            // tag below, falls through to the null return.
            ConfigEntry entry = item as ConfigEntry;
            if (entry != null) {
                // fieldName must not be null when the item is a ConfigEntry. Only the first two
                // parts are used, so "Name:tag:extra" is treated as "Name:tag".
                string[] fieldNames = fieldName.Split(':', System.StringSplitOptions.None);
                if (fieldNames.Length < 2) {
                    // With no colon, the whole fieldName goes to FormatPhrase; for example "Title"
                    // is passed unchanged.
                    return nornedex.General.Forms.ConfiguredApplication.theApp.Store.FormatPhrase(entry.Name, fieldName);

                }

                // The tag is lower-cased so that comparisons against the decoded tags ignore case.
                // For "Title:X", fldName is "Title" and fieldTag is "x".
                string fieldTag = fieldNames[1].ToLower();

                string fldName = fieldNames[0];

                // An empty tag, as in "Title:", gives the same FormatPhrase result as the first
                // decoded tag.
                if (string.IsNullOrEmpty(fieldTag) || fieldTag == StringDecoder.DecodeString(127706)) {
                    return nornedex.General.Forms.ConfiguredApplication.theApp.Store.FormatPhrase(entry.Name, fldName);

                }
                if (fieldTag == StringDecoder.DecodeString(127725)) {
                    return nornedex.General.Forms.ConfiguredApplication.theApp.Store.FormatSingular(entry.Name, fldName);
                }

                if (fieldTag == StringDecoder.DecodeString(127740)) {
                    return nornedex.General.Forms.ConfiguredApplication.theApp.Store.FormatPlural(entry.Name, fldName);
                }

                if (fieldTag == StringDecoder.DecodeString(127753)) {
                    return nornedex.General.Forms.ConfiguredApplication.theApp.Store.FormatDefinite(entry.Name, fldName);
                }
            }

            return null;

        }

        internal static void ConfigureComboBox(nornedex.Android.UI.ComboBox comboBox) {
            // Passes DrawFlags.Default, so the current value may be looked up from the parent's
            // TabNode.
            ConfigureComboBox(comboBox, DrawFlags.Default);
        }

        internal static void ConfigureComboBox(nornedex.Android.UI.ComboBox comboBox, DrawFlags addType) {
            string current = null;
            // A current value is looked for only when the combo box sits inside a
            // ComboBoxWithButtons and addType is not Empty; in every other case current stays
            // null.
            if ((object)((Android.Views.View)comboBox).Parent is ComboBoxWithButtons) {
                if (addType != DrawFlags.Empty) {
                    TabNode node = ((ComboBoxWithButtons)(object)((Android.Views.View)comboBox).Parent).Context;
                    if (node != null) {
                        // Reads one attribute from the tab node's XML element, with null as the
                        // fallback, so a missing attribute leaves current null.
                        current = XmlHelper.ReadAttribute(node.Element, StringDecoder.DecodeString(114716), null);

                    }

                }

            }

            ConfigureComboBox(comboBox, addType, current);
        }

        internal static void ConfigureComboBox(nornedex.Android.UI.ComboBox comboBox, DrawFlags addType, string current) {
            // ResolveItemLabel is wrapped as the ValueLookup, so the adapter can ask it for each
            // item's label by field name.
            comboBox.SetAdapter(addType, current, new ValueLookup(ResolveItemLabel));
        }

        internal static int IndexOfItem(nornedex.Android.UI.ComboBox comboBox, string text) {
            // Items holds objects, so the lookup compares the string against each item and returns
            // -1 when none matches.
            return comboBox.Items.IndexOf(text);
        }

        internal static System.Collections.ObjectModel.Collection<object> GetItems(nornedex.Android.UI.ComboBox comboBox) {
            return comboBox.Items;
        }

        internal static void SetItems(nornedex.Android.UI.ComboBox comboBox, System.Collections.ObjectModel.Collection<object> items) {
            // Replaces the whole collection object rather than copying items into the existing
            // one.
            comboBox.Items = items;
        }

        internal static void InsertItem(nornedex.General.Forms.ComboBoxEx parent, int index, ChildEntry item) {
            parent.Items.Insert(index, item);
        }

        internal static ConfigEntry GetSelectedEntry(nornedex.Android.UI.ComboBox comboBox) {
            // A SelectedIndex of -1 means nothing is selected, and it is checked first so that the
            // indexer is never given -1.
            if (comboBox.SelectedIndex != -1) {
                // The as-cast yields null when the selected item is not a ConfigEntry, so null can
                // mean either no selection or another item type.
                return comboBox.Items[comboBox.SelectedIndex] as ConfigEntry;

            }
            return null;
        }

        internal static object GetSelectedItem(nornedex.Android.UI.ComboBox comboBox) {
            if (comboBox.SelectedIndex != -1) {
                return comboBox.Items[comboBox.SelectedIndex];

            }
            return null;
        }

        internal static SpacedGridView CreateCell(ControlNode node, int column, int row, System.Xml.XmlElement element, TabNode tab, bool enabled, string caption, bool fill) {

            // All cell parameters go straight to the SpacedGridView constructor, together with the
            // form's Context.
            return new SpacedGridView(node.OwnerForm.Context, column, row, element, tab, enabled, caption, fill);

        }

        public static int GetCurrentTab(ItemHolder holder) {
            return holder.TabHostView.CurrentTab;
        }

        public static void SetCurrentTab(ItemHolder holder, int index) {
            // Assigning CurrentTab switches the tab host to that index.
            holder.TabHostView.CurrentTab = index;
        }

        public static void ClearItems(nornedex.Android.UI.ComboBox comboBox) {
            comboBox.Items.Clear();
        }

        public static Android.Widget.RadioButton CreateRadioButton(TabNode tab) {
            // The button is created on the tab's owning form Context, with no text or id set.
            return new Android.Widget.RadioButton((Android.Content.Context)tab.OwnerForm.Context);
        }

        internal static void HandleTimer(System.Threading.Timer timer) {

        }

        public static TabFieldPage AddPage(TabbedActivity2 activity, ItemHolder holder, string tag, int pageIndex, int iconId, int layoutId, string title, string formName, string fieldName) {
            // CreateTabSpec is given null as its third argument. The page is appended to
            // activity.Tabs, so tabs appear in the order these calls are made.
            TabFieldPage page = new TabFieldPage(CreateTabSpec(holder, tag, null), pageIndex, iconId, layoutId, title, formName, fieldName);
            activity.Tabs.Add(page);
            return page;
        }

        public static TabSpecPage AddSeparator(TabbedActivity2 activity, ItemHolder holder, string tag, int iconId, int layoutId) {
            // Works like AddPage but without a page index, title or form and field names.
            TabSpecPage page = new TabSpecPage(CreateTabSpec(holder, tag, null), iconId, layoutId);
            activity.Tabs.Add(page);
            return page;
        }

        internal static bool HasViewFocus(Android.Views.View view) {
            if (view != null) {
                // Returns false for a null view instead of failing.
                return view.HasFocus;
            }
            return false;
        }

        internal static int GetClickedPosition(PageGrid grid, Android.Widget.AdapterView.ItemClickEventArgs args) {
            return args.Position;
        }

        public static void OnItemSelected(PageGrid grid, int position) {

        }

        internal static void RefreshAdapter(PageGrid grid) {
            // Refreshing means clearing the grid's lists through ClearLists.
            grid.ClearLists();
        }

        internal static void NotifyItemChanged(PageGrid grid, string tabForm, int curTab, string retriggerUse, bool suppress) {
            // The arguments are passed on in a new order: curTab comes first, then the form name,
            // the retrigger value and the suppress flag.
            grid.AddItem(curTab, tabForm, retriggerUse, suppress);
        }

        public static void DrawBorder(Android.Graphics.Canvas canvas, NullValue style, Android.Graphics.Rect rect) {
            // Unpacks the Rect into its four edges and hands them to the int overload.
            DrawBorder(canvas, style, rect.Left, rect.Top, rect.Right, rect.Bottom);
        }

        public static void DrawBorder(Android.Graphics.Canvas canvas, NullValue style, int left, int top, int right, int bottom) {
            // The fill paint fills the rectangle with style.Color instead of drawing only its
            // edge.
            canvas.DrawRect(new Android.Graphics.Rect(left, top, right, bottom), CreateFillPaint(style));
        }

        /// <summary>
        /// The same radius is used on both axes, so the corners are circular arcs.
        /// </summary>
        public static void DrawRoundedBorder(Android.Graphics.Canvas canvas, NullValue style, int left, int top, int right, int bottom, float radius) {
            canvas.DrawRoundRect(new Android.Graphics.RectF(left, top, right, bottom), radius, radius, CreateFillPaint(style));
        }

        internal static void DrawLabel(Android.Graphics.Canvas canvas, string text, Annotation.ItemInfo textStyle, NullValue colorStyle, float x, float y) {

            Android.Graphics.Paint p = new Android.Graphics.Paint();
            p.Color = colorStyle.Color;
            // The text size is taken from textStyle.Weight, and Canvas.DrawText treats y as the
            // text baseline, not the top edge.
            p.TextSize = textStyle.Weight;
            canvas.DrawText(text, x, y, p);

        }

        internal static void DrawLabel(Android.Graphics.Canvas canvas, string text, Annotation.ItemInfo textStyle, NullValue colorStyle, BoundsF bounds) {

            // Draws at bounds.Origin only; the bounds' size is not used to clip or align the text.
            DrawLabel(canvas, text, textStyle, colorStyle, bounds.Origin.X, bounds.Origin.Y);
        }

        internal static void DrawLine(Android.Graphics.Canvas canvas, LineStyle line, int x1, int y1, int x2, int y2) {
            canvas.DrawLine(x1, y1, x2, y2, CreateStrokePaint(line));
        }

        internal static Android.Graphics.Paint CreateStrokePaint(LineStyle line) {
            // Thickness sets both the stroke width and the text size of the paint.
            Android.Graphics.Paint l = new Android.Graphics.Paint() { Color = line.Color, TextSize = line.Thickness, StrokeWidth = line.Thickness };
            l.SetStyle(Android.Graphics.Paint.Style.Stroke);
            return l;

        }

        internal static Android.Graphics.Paint CreateTextPaint(Annotation.ItemInfo textStyle) {
            // Color is left at the Paint default, so only the text size comes from textStyle.
            Android.Graphics.Paint p = new Android.Graphics.Paint() { TextSize = textStyle.Weight };
            p.SetStyle(Android.Graphics.Paint.Style.Stroke);
            return p;

        }

        internal static Android.Graphics.Paint CreateFillPaint(NullValue style) {

            Android.Graphics.Paint p = new Android.Graphics.Paint() { Color = style.Color };
            // FillAndStroke paints the shape's interior and its edge in the same color.
            p.SetStyle(Android.Graphics.Paint.Style.FillAndStroke);
            return p;

        }

        internal static void FillRect(Android.Graphics.Canvas canvas, LineStyle line, Android.Graphics.Rect rect) {
            // The stroke paint draws only the rectangle's outline, with line.Thickness as its
            // width.
            canvas.DrawRect(rect, CreateStrokePaint(line));
        }

        internal static void FillRect(Android.Graphics.Canvas canvas, LineStyle line, int left, int top, int right, int bottom) {
            FillRect(canvas, line, new Android.Graphics.Rect(left, top, right, bottom));
        }

        internal static void InitializeAdapter(PageGrid grid, BitmapSet thumbnails, ActivityBase source, BitmapSet previews) {
            // These properties are set before the adapter is attached, so the grid already holds
            // them when the PageAdapter is built from it.
            grid.Thumbnails = thumbnails;
            grid.Previews = previews;
            grid.Source = source;
            ((Android.Widget.AdapterView<Android.Widget.IListAdapter>)grid).Adapter = (Android.Widget.IListAdapter)new PageAdapter(grid);
        }

        internal static void DrawFocusRing(Android.Graphics.Canvas canvas, Android.Graphics.Rect rect, bool focused) {

        }

        internal static Android.Graphics.Canvas CreateCanvas(LocationActivity activity) {

            // The canvas has no backing Bitmap, so a caller must set one before drawing onto it.
            return new Android.Graphics.Canvas();
        }

        public static void SaveBitmap(Android.Graphics.Bitmap bitmap, string path) {
            // A null bitmap writes nothing and creates no file.
            if (bitmap != null) {
                System.IO.FileStream stream = null;
                try {
                    // FileMode.Create overwrites a file that already exists at the path.
                    stream = new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
                    // Quality 100 does nothing for PNG, which is lossless.
                    bool saved = bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 100, stream);
                    return;
                } catch (System.Exception) {
                    // Any failure, whether opening the path or compressing, is swallowed, so the
                    // caller gets no sign that the save failed.
                    return;
                } finally {
                    // Close runs on every path, and its own exceptions are swallowed too.
                    try {
                        if (stream != null) {
                            stream.Close();
                        }
                    } catch (System.Exception) {
                    }
                }
            }
        }

        internal static int GetRectWidth(Android.Graphics.Rect rect) {
            // Rect.Width() is Right minus Left, so it is negative when the edges are reversed.
            return rect.Width();
        }

        /// <summary>
        /// Menus of views, as ViewHolder.Create attaches them, for ResolveResult and
        /// AttachEventHandler to find again.
        /// </summary>
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Android.Views.View, ViewHolder> attachedHolders = new System.Runtime.CompilerServices.ConditionalWeakTable<Android.Views.View, ViewHolder>();

        /// <summary>
        /// A long press on the view opens its menu as the activity's context menu.
        /// </summary>
        internal static void OnViewAttached(Android.Views.View view, ViewHolder holder) {
            // Setting HostedView links the holder back to its view before the holder is
            // registered.
            holder.HostedView = view;
            // AddOrUpdate replaces any earlier holder for the same view. The weak table lets a
            // view be collected without its entry having to be removed first.
            attachedHolders.AddOrUpdate(view, holder);
            LocationActivity activity = GetContextActivity(view);
            // When no activity is found for the view, it is still registered in the table but gets
            // no context menu.
            if (activity != null) {
                activity.RegisterForContextMenu(view);
            }
        }
    }
}
