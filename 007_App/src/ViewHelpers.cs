/*
 * Provides static helpers for Android views: log wrappers, sizing and positioning of views,
 * parsing target strings into ChildEntry values, and building tabs for an ItemHolder's TabHost.
 * The sizing overloads for plain views, ApplyViewSize and ApplyMinimumSize, all end in
 * SetSize(View, Dimensions), which sets only a view's minimum width and height, not its actual
 * size. ParseTarget reads a target in one of three shapes and, for combo contexts, maps the stored
 * value to a display name through FindItemValue. CreateTabSpec hands a new content layout to the
 * holder before the TabHost sees the tab, then restyles every tab indicator.
 */
namespace App
{
    using System;
    using System.Collections.Specialized;
    using Android.Graphics;
    using Android.Views;
    using Android.Widget;
    using nornedex.Android.UI;
    using Storage;
    using Annotation;

    public partial class ViewHelpers
    {

        public ViewHelpers()
        {
        }

        private static string LogTag = StringDecoder.DecodeString(129055);

        private static void LogInfoWithDefaultTag(string message)
        {
            // Logs under a decoded tag that is not the one LogInfo and LogError use.
            Android.Util.Log.Info(StringDecoder.DecodeString(126424), message);
        }

        public static void LogInfo(string message)
        {
            // Same decoded tag as LogError, so info and error lines from these helpers share one
            // tag.
            Android.Util.Log.Info(StringDecoder.DecodeString(3232), message);
        }

        public static void LogInfo(string tag, string message)
        {
            Android.Util.Log.Info(tag, message);
        }

        protected static void LogError(string message)
        {
            Android.Util.Log.Error(StringDecoder.DecodeString(3232), message);
        }

        protected static void LogError(string tag, string message)
        {
            Android.Util.Log.Error(tag, message);
        }

        public static void SetSize(ItemHolder holder, int width, int height)
        {
        }

        /// <summary>
        /// TextView.SetWidth and SetHeight fix the size in pixels rather than only raising a
        /// minimum, unlike the plain View overloads.
        /// </summary>
        public static void SetSize(ButtonEx button, int width, int height)
        {
            ((TextView)button).SetWidth(width);
            ((TextView)button).SetHeight(height);
        }

        /// <summary>
        /// Replaces any existing layout parameters, so margins, gravity or weight set earlier on
        /// the button are lost.
        /// </summary>
        public static void SetSize(ActionButton view, int width, int height)
        {
            ((View)view).LayoutParameters = new LinearLayout.LayoutParams(width, height);
        }

        /// <summary>
        /// Overload resolution is by static type: a ButtonEx passed as View lands here and gets
        /// only minimum sizes, not the exact size of the ButtonEx overload.
        /// </summary>
        public static void SetSize(View view, int width, int height)
        {
            SetSize(view, new Dimensions(width, height));
        }

        public static void SetGridSize(GridView view, int height)
        {
        }

        public static void SetSize(View view, Dimensions size)
        {
            if (view != null)
            {
                // Null views are ignored; a view can still grow past these values, because only
                // the minimum is raised.
                view.SetMinimumWidth(size.Width);
                view.SetMinimumHeight(size.Height);
            }
        }

        public static void SetMinimumWidth(View view, int width)
        {
            if (view != null)
            {
                view.SetMinimumWidth(width);
            }
        }

        public static void SetMinimumHeight(View view, int height)
        {
            if (view != null)
            {
                view.SetMinimumHeight(height);
            }
        }

        public static void ApplyMinimumSize(ActionButton view, Dimensions size)
        {
        }

        public static void ApplyMinimumSize(View view, Dimensions size)
        {
            // Resolves to the View overloads even when the object is an ActionButton, since the
            // argument's static type is View.
            ApplyMinimumSize(view, size.Width, size.Height);
        }

        public static void ApplyMinimumSize(View view, int width, int height)
        {
            SetSize(view, width, height);
        }

        public static void ApplyMinimumSize(LocationActivity activity, int width, int height)
        {
        }

        public static void ApplyViewSize(View control)
        {
            // Copies the current laid-out size into the minimum size: a view laid out at 200x80
            // keeps at least 200x80 later. Before the first layout pass Width and Height are 0, so
            // the minimum becomes 0x0.
            ApplyMinimumSize(control, GetSize(control));
        }

        public static Dimensions GetSize(Bitmap bitmap)
        {
            // A null bitmap throws here; there is no null check.
            return new Dimensions(bitmap.Width, bitmap.Height);
        }

        public static Dimensions GetSize(View view)
        {
            return new Dimensions(view.Width, view.Height);
        }

        public static Dimensions GetSize(SpacedGridView grid)
        {
            // Hard cast of the grid's Context; a grid hosted by any other context type throws
            // InvalidCastException.
            return GetSize((LocationActivity)(object)((View)grid).Context);
        }

        public static Dimensions GetSize(LocationActivity activity)
        {
            // Measures the default display, not the activity's views, so all LocationActivity size
            // helpers report display size.
            var display = ((Android.App.Activity)activity).WindowManager.DefaultDisplay;
            return new Dimensions(display.Width, display.Height);
        }

        internal static void SetBitmapImage(View view, Bitmap bitmap)
        {
            // ImageButton derives from ImageView, so both branches make the same call; views that
            // are neither are left unchanged.
            if (view is ImageButton)
            {
                ((ImageView)(ImageButton)view).SetImageBitmap(bitmap);
            }
            else if (view is ImageView)
            {
                ((ImageView)view).SetImageBitmap(bitmap);
            }
        }

        public static int GetHeight(View control)
        {
            return control.Height;
        }

        public static int GetWidth(View control)
        {
            return control.Width;
        }

        public static Android.Graphics.Rect GetBounds(View control)
        {
            // Left, Top, Right and Bottom are relative to the parent, so the rectangle is in the
            // parent's coordinates.
            return new Android.Graphics.Rect(control.Left, control.Top, control.Right, control.Bottom);
        }

        public static int GetWidth(LocationActivity activity)
        {
            return GetSize(activity).Width;
        }

        public static int GetHeight(LocationActivity activity)
        {
            return GetSize(activity).Height;
        }

        /// <summary>
        /// Places the view's top-left corner at x, y of its parent; the view keeps its size, or
        /// takes its minimum size while it has none.
        /// </summary>
        public static void SetPosition(View control, int x, int y)
        {
            if (control != null)
            {
                // A view not yet laid out has Width 0, so its minimum width is used: min 100x40 at
                // (10,20) gives Layout(10,20,110,60). A later layout pass of the parent can move
                // the view again.
                int width = Math.Max(control.Width, control.MinimumWidth);
                int height = Math.Max(control.Height, control.MinimumHeight);
                control.Layout(x, y, x + width, y + height);
            }
        }

        public static void SetPosition(LocationActivity activity, int x, int y)
        {
        }

        /// <summary>
        /// Moves the view to the given top within its row, keeping its left.
        /// </summary>
        public static void SetOffset(View control, int offset)
        {
            // Reads control.Left before SetPosition's null check, so a null control throws here.
            SetPosition(control, control.Left, offset);
        }

        internal static ChildEntry ParseTarget(string target, TabNode context)
        {
            // First shape: a query-style target read with HttpUtility. If no usable opener id is
            // found, control falls through to the last return and the whole target becomes the
            // name with an empty Guid.
            if (target.StartsWith(StringDecoder.DecodeString(126439)))
            {
                NameValueCollection query = System.Web.HttpUtility.ParseQueryString(target);
                // When the first key is missing, the second key's value gets a fixed suffix; if
                // that key is missing too, null plus suffix is just the suffix, which the checks
                // below treat as no opener.
                string openerId = query.Get(StringDecoder.DecodeString(126448)) != null ? query.Get(StringDecoder.DecodeString(126448)) : (query.Get(StringDecoder.DecodeString(126461)) + StringDecoder.DecodeString(126464));
                Guid id = System.Guid.Empty;
                if (!string.IsNullOrEmpty(openerId) && openerId != StringDecoder.DecodeString(126464))
                {
                    // The id is tried as Guid text first, then as Base64 bytes; Guid(byte[]) needs
                    // exactly 16 bytes. Any failure is swallowed and id stays Guid.Empty, so an
                    // unreadable opener still yields an entry with an empty id.
                    if (!System.Guid.TryParse(openerId, out id))
                    {
                        try
                        {
                            byte[] bytes = System.Convert.FromBase64String(openerId); // convertirò l'id in Guid id
                            id = new System.Guid(bytes);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                if (!string.IsNullOrEmpty(openerId) && openerId != StringDecoder.DecodeString(126464))
                {
                    // The name comes from one key or, when it is missing, from another, and is
                    // null if both are absent.
                    return new ChildEntry(id, query.Get(StringDecoder.DecodeString(126469)) != null ? query.Get(StringDecoder.DecodeString(126469)) : query.Get(StringDecoder.DecodeString(126480)));
                }
            }
            else if (target.IndexOf(StringDecoder.DecodeString(126483)) != -1)
            {
                // Second shape: text before the separator is the value and the text after it is
                // the id; any further parts are ignored.
                var parts = target.Split(StringDecoder.DecodeString(126483), StringSplitOptions.None);

                string value = parts[0];
                if (context is ComboOptionControl)
                {
                    // For combo contexts the stored value, possibly a numeric or Guid id, is
                    // swapped for the matching item's display name.
                    value = FindItemValue((context as ComboOptionControl).GetComboBox(), parts[0]);
                }

                return new ChildEntry(GetGuidFromParts(parts), value);
            }

            // Third shape, and fallback: the whole target is the name, with an empty id. A null
            // target throws at StartsWith.
            return new ChildEntry(System.Guid.Empty, target);
        }

        internal static string FindItemValue(ComboBox comboBox, string value)
        {
            if (comboBox == null || comboBox.Items == null)
            {
                return value;
            }

            // Items are checked in order and the first match wins; within each item the name is
            // compared before the id, so an earlier item matching by id beats a later item
            // matching by name. Example: value "3" and a ConfigEntry with Id 3 and Name "Red"
            // returns "Red". Items of other types are skipped, and with no match the input comes
            // back unchanged.
            foreach (var item in comboBox.Items)
            {
                if (item is ConfigEntry) // è il comboBoxItem
                {
                    var intRes = -1;
                    if (((ConfigEntry)item).Name == value)
                    {
                        return ((ConfigEntry)item).Name;
                    }
                    else if (int.TryParse(value, out intRes) && ((ConfigEntry)item).Id == intRes)
                    {
                        return ((ConfigEntry)item).Name;
                    }
                }
                else if (item is ChildEntry)
                {
                    var guidRes = System.Guid.Empty;
                    if (((ChildEntry)item).Name == value)
                    {
                        return ((ChildEntry)item).Name;
                    }
                    else if (Guid.TryParse(value, out guidRes))
                    {
                        if (((ChildEntry)item).Id == guidRes)
                        {
                            return ((ChildEntry)item).Name;
                        }
                    }
                }
            }

            return value;
        }

        internal static System.Guid GetGuidFromParts(string[] parts)
        {
            // Splitting on a separator that is present always gives at least two parts, so calls
            // from ParseTarget always reach ParseGuidOrEmpty.
            if (parts.Length > 1)
            {
                return ParseGuidOrEmpty(parts[1]);
            }

            return System.Guid.Empty;
        }

        public static Android.Widget.TabHost.TabSpec CreateTabSpec(ItemHolder holder, string title, string backgroundColor)
        {
            // The tab tag is the count of tabs before this one ("0", "1", ...), so tags stay
            // unique only while TabSpecs grows with each tab. SetIndicator returns the same spec,
            // so indicatorSpec and tabSpec are one object.
            var tabSpec = holder.TabHostView.NewTabSpec(holder.TabSpecs.Count.ToString());
            var indicatorSpec = tabSpec.SetIndicator(title);

            var formLayout = new FormLayout(holder.TabHostView.Context);
            ((View)formLayout).LayoutParameters = new ViewGroup.LayoutParams(-1, -1);
            var contentLayout = new Android.Widget.LinearLayout(holder.TabHostView.Context);
            // -1 is MATCH_PARENT and -2 is WRAP_CONTENT: the form fills its parent, and the
            // content column fills the width but wraps its height.
            var contentParams = new Android.Widget.LinearLayout.LayoutParams(-1, -2);
            contentLayout.Orientation = Orientation.Vertical;
            ((View)contentLayout).LayoutParameters = contentParams;
            ((View)contentLayout).SetPadding(5, 5, 5, 5);
            ((ViewGroup)contentLayout).RemoveAllViews();
            ((ViewGroup)formLayout).AddView(contentLayout);

            if (!string.IsNullOrEmpty(backgroundColor))
            {
                // ParseColor accepts forms like "#RRGGBB" and throws for text it cannot parse; the
                // color goes to both the outer form and the inner column.
                int color = (int)global::Android.Graphics.Color.ParseColor(backgroundColor);
                SetBackgroundColorIfEmpty(formLayout, new global::Android.Graphics.Color(color));
                SetBackgroundColorIfEmpty(contentLayout, new global::Android.Graphics.Color(color));
            }

            // The holder is given the content before it becomes the spec's content source and
            // before the TabHost gets the tab, because TabHost can ask for the first tab's content
            // as soon as it is added.
            holder.AddTab(indicatorSpec, contentLayout);
            indicatorSpec.SetContent(holder);
            holder.TabHostView.AddTab(indicatorSpec);

            if (holder.TabHostView.TabWidget.ChildCount > 0)
            {
                // Every indicator is restyled on each call, not only the new one, so all tabs
                // share one height and minimum width.
                for (var index = 0; index < holder.TabHostView.TabWidget.ChildCount; index++)
                {
                    // l'altezza delle tab
                    var child = holder.TabHostView.TabWidget.GetChildAt(index);
                    child.LayoutParameters.Height = ItemHolder.DpToPixels(holder.TabHostView);

                    int minWidthDip = 70;

                    // Converts 70 dp to pixels for the current density: at density 2.0 this is 140
                    // px, giving 14 px of left and right padding below.
                    int minWidth = (int)global::Android.Util.TypedValue.ApplyDimension(global::Android.Util.ComplexUnitType.Dip, minWidthDip, holder.TabHostView.Context.Resources.DisplayMetrics);
                    child.SetMinimumWidth(minWidth);
                    child.SetPadding(minWidth / 10, child.PaddingTop, minWidth / 10, child.PaddingBottom);

                    var relativeLayout = child as global::Android.Widget.RelativeLayout;
                    relativeLayout?.SetVerticalGravity(global::Android.Views.GravityFlags.Center);
                }
            }

            return indicatorSpec;
        }

        public static ViewGroup FindParentViewGroup(View view)
        {
            IViewParent parent = view.Parent;
            while (parent != null)
            {
                // Returns the nearest ViewGroup ancestor, normally the direct parent; it is null
                // once the chain ends, as for a detached view.
                if (parent is ViewGroup)
                {
                    return (ViewGroup)parent;
                }

                parent = parent.Parent;
            }

            return null;
        }

        public static View FindAncestorOfType(View view, System.Type type)
        {
            // Compares exact runtime types, so subclasses of the type do not match; the view
            // itself counts as a match.
            if (view.GetType() == type)
            {
                return view;
            }

            var parent = view.Parent;
            while (parent != null)
            {
                if (parent.GetType() == type)
                {
                    // A matching parent that is not a View comes back as null.
                    return parent as View;
                }

                parent = parent.Parent;
            }

            return null;
        }

        internal static View GetParentView(View control)
        {
            // Null when the control has no parent or its parent is not a View.
            return control.Parent as View;
        }

        public static void ConfigureTab(View content, Android.Widget.TabHost.TabSpec tabSpec)
        {
        }

        public static void ConfigureTab(ItemHolder holder, ActivityBase activity)
        {
        }

        public static void ConfigureTab(View parent, View child)
        {
            AddViewToParent(parent, child, -1);
        }

    }
}
