using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using Android.Graphics;
using Android.Widget;
using nornedex.Android.UI;
using nornedex.android.ui.NuggetHost;

namespace Annotation
{
    /// <summary>
    /// Base of the map tools: the host view and its settings, the start point (Pattern), the pen, the toolbar
    /// bitmaps and image buttons, and the state the view routes touches by. InTapMode is set once the hint has been
    /// shown, and taps then reach the tool; IsRunning is scribble mode, switched by the tool's first button, and
    /// IsPaused is set while the view's pen draws for the tool.
    /// </summary>
    public abstract class PinEditorBase
    {
        private bool m_editable;
        private bool m_isVisible = true;
        private Collection<Bitmap> m_anchorBitmaps = new Collection<Bitmap>();
        protected string valueAddintToolGuid;

        protected TouchableImageView HostView { get; private set; }
        protected XmlElement SettingsElement { get; private set; }
        protected bool HasPattern { get; set; }
        protected FloatPoint Pattern { get; set; }
        protected bool IsRunning { get; private set; }
        protected bool IsPaused { get; private set; }
        protected bool InTapMode { get; private set; }
        protected bool HasExtender { get; private set; }

        /// <summary>The pen, black and 5 wide like the view's own until the settings say otherwise.</summary>
        protected Color PinColor { get; set; } = Color.Black;
        protected int PinSize { get; set; } = 5;

        protected Collection<Bitmap> StateBitmaps { get; } = new Collection<Bitmap>();
        protected Collection<ImageItem> Buttons { get; } = new Collection<ImageItem>();
        protected Collection<ImageItem> HiddenButtons { get; } = new Collection<ImageItem>();
        protected ImageItem SelectedButton { get; private set; }

        /// <summary>The buttons that are active, in order: the ones the view shows and the index of a press counts in.</summary>
        protected Collection<ImageItem> EnabledButtons
        {
            get { return new Collection<ImageItem>(Buttons.Where(b => b.IsActive).ToList()); }
        }

        /// <summary>
        /// Attaches the tool to the view with its settings and starts it afresh: no start point, no hint shown, not
        /// in scribble mode. The icon, when there is one, is the tool's anchor button on the view. The state buttons
        /// pass their place to HandleNudge: 0 the icon (without one, the place the view's sync indicator takes), 1
        /// done, 2 clear, 3 undo. The image buttons, made on the first attach, pass theirs to ApplyPinAction: pins
        /// are sized and turned, the other tools' pen takes a colour (SelectButton), those the view's own pen takes.
        /// The view's configuration callback then gets the tool.
        /// </summary>
        protected void Initialize(TouchableImageView view, bool editable, int iconResourceId, string hint, XmlElement settings, string name)
        {
            HostView = view;
            SettingsElement = settings;
            m_editable = editable;
            HasPattern = false;
            InTapMode = false;
            IsRunning = false;
            IsPaused = false;
            LoadSettings(settings);
            m_anchorBitmaps.Clear();
            StateBitmaps.Clear();
            Bitmap icon = iconResourceId != -1 ? view.DecodeResource(view.Resources, iconResourceId) : null;
            if (icon != null)
            {
                m_anchorBitmaps.Add(icon);
            }
            StateBitmaps.Add(icon ?? view.DecodeResource(view.Resources, Resource.Drawable.aopmp_sync_rr_meter));
            foreach (int id in new[] { Resource.Drawable.tool_done, Resource.Drawable.tool_clear, Resource.Drawable.tool_undo })
            {
                StateBitmaps.Add(view.DecodeResource(view.Resources, id));
            }
            if (!Buttons.Any(b => b.Id == Guid.Empty))
            {
                if (this is PinOverlayView)
                {
                    int[] ids = { Resource.Drawable.pin_zoom_in, Resource.Drawable.pin_zoom_out, Resource.Drawable.pin_rotate_clockwise, Resource.Drawable.pin_rotate_counter_clockwise };
                    for (int i = 0; i < ids.Length; i++)
                    {
                        Buttons.Add(new ImageItem(view.DecodeResource(view.Resources, ids[i]), ImageOptions.ZoomIn + i));
                    }
                }
                else
                {
                    foreach (Color colour in new[] { Color.Black, Color.Green, Color.Red })
                    {
                        Buttons.Add(new ImageItem(colour, ImageOptions.Select));
                    }
                }
            }
            view.ComplexExtenderConfig(this as IMapTool);
        }

        /// <summary>
        /// Takes the pen from the element's DefaultPenColour and DefaultPenWidth, the settings the view's own pen
        /// is read from; a missing attribute keeps the current value.
        /// </summary>
        protected void LoadSettings(XmlElement element)
        {
            PinColor = ShapeXml.GetColorAttributeOrDefault(element, "DefaultPenColour", "#" + PinColor.ToArgb().ToString("X8"));
            PinSize = ShapeXml.GetIntAttribute(element, "DefaultPenWidth", PinSize.ToString());
        }

        protected bool ReadBool(string name, string defaultVal)
        {
            return ShapeXml.GetBoolAttribute(SettingsElement, name, defaultVal);
        }

        public void SetScribbleMode(bool on)
        {
            IsRunning = on;
            IsPaused = on;
            HostView.SuperInvalidate();
        }

        /// <summary>Lets the view's pen draw for the tool again.</summary>
        public void Resume()
        {
            IsPaused = true;
        }

        /// <summary>Shows the text and marks the hint as shown, so the following taps reach the tool.</summary>
        protected void ShowHint(string message)
        {
            Toast.MakeText(HostView.Context, message, ToastLength.Short).Show();
            InTapMode = true;
        }

        /// <summary>
        /// Keeps whether an extender is active and, while the view nudges a pin, shows the two nudge icons that
        /// leaving the nudger removes.
        /// </summary>
        public void UpdateButtons(bool hasExtender)
        {
            HasExtender = hasExtender;
            if (HostView.InNudgerMode)
            {
                foreach (int iconId in new[] { 2131099744, 2131099829 })
                {
                    Bitmap icon = HostView.DecodeResource(HostView.Resources, iconId);
                    if (icon != null && !StateBitmaps.Contains(icon))
                    {
                        StateBitmaps.Add(icon);
                    }
                }
            }
            HostView.SuperInvalidate();
        }

        /// <summary>
        /// Selects the active button at the index; a colour button (one without a bitmap) becomes the pen colour.
        /// The tool stays current, so this returns false.
        /// </summary>
        public bool SelectButton(int index)
        {
            Collection<ImageItem> enabled = EnabledButtons;
            if (index >= 0 && index < enabled.Count)
            {
                SelectedButton = enabled[index];
                if (SelectedButton.Bitmap == null)
                {
                    PinColor = SelectedButton.Tint;
                }
                HostView.SuperInvalidate();
            }
            return false;
        }

        /// <summary>
        /// Appends the tool's saved element to parent: an Option element whose Class is the tool's type name, the
        /// form in which the scribble element keeps its tools.
        /// </summary>
        protected XmlElement AppendPinElement(XmlElement parent, string name, int pageNumber)
        {
            XmlElement element = parent.OwnerDocument.CreateElement("Option");
            element.SetAttribute("Class", name);
            parent.AppendChild(element);
            return element;
        }

        protected Paint CreateStrokePaint()
        {
            return CreateStrokePaint(PinColor, PinSize);
        }

        protected Paint CreateStrokePaint(Color color, float width)
        {
            Paint paint = new Paint();
            paint.Color = color;
            paint.StrokeWidth = width;
            paint.AntiAlias = true;
            paint.SetStyle(Paint.Style.Stroke);
            return paint;
        }

        /// <summary>Draws the text on a white box at the middle of the line between the two screen points.</summary>
        protected void DrawLabelBox(Canvas canvas, IntPoint from, IntPoint to, string text, Paint paint)
        {
            Rect bounds = new Rect();
            paint.GetTextBounds(text, 0, text.Length, bounds);
            float x = (from.X + to.X) / 2f - bounds.Width() / 2f;
            float y = (from.Y + to.Y) / 2f;
            DrawPinBackground(canvas, x - 4, y - bounds.Height() - 4, bounds.Width() + 8, bounds.Height() + 8);
            Paint textPaint = new Paint();
            textPaint.Color = paint.Color;
            canvas.DrawText(text, x, y, textPaint);
        }

        public static void DrawPinBackground(Canvas canvas, float left, float top, float width, float height)
        {
            Paint paint = new Paint();
            paint.Color = Color.White;
            paint.SetStyle(Paint.Style.Fill);
            canvas.DrawRect(left, top, left + width, top + height, paint);
        }

        /// <summary>Draws the text with its baseline at (x, y), sized by the item's weight.</summary>
        public static void DrawLabel(Canvas canvas, string text, ItemInfo itemInfo, NullValue color, float x, float y)
        {
            canvas.DrawText(text, x, y, LabelPaint(itemInfo, color));
        }

        /// <summary>Draws each line of the text centred within width, the first baseline at y.</summary>
        public static void DrawCenteredText(Canvas canvas, string text, ItemInfo itemInfo, NullValue color, float x, float y, int width)
        {
            Paint paint = LabelPaint(itemInfo, color);
            foreach (string line in text.Split(new[] { Environment.NewLine }, StringSplitOptions.None))
            {
                canvas.DrawText(line, x + (width - paint.MeasureText(line)) / 2, y, paint);
                y += itemInfo.Weight;
            }
        }

        private static Paint LabelPaint(ItemInfo itemInfo, NullValue color)
        {
            Paint paint = new Paint();
            paint.Color = color.Color;
            paint.TextSize = itemInfo.Weight;
            paint.AntiAlias = true;
            return paint;
        }

        public virtual FloatPoint GetPattern()
        {
            return Pattern;
        }

        /// <summary>Nothing reads a tool's photo link groups, so none are kept.</summary>
        public void AddPhotoLinkGroup(string code)
        {
        }

        /// <summary>
        /// An aimed image is no button: it is the mark drawn over a pin being placed (PinOverlayView). The others go
        /// in front of the image buttons when first, else after the images before them.
        /// </summary>
        public void AddImage(Bitmap image, Guid id, string caption, bool keepSelection, bool first, bool aim)
        {
            ImageItem item = new ImageItem(image, ImageOptions.Select, id) { Label = caption };
            if (aim)
            {
                HiddenButtons.Add(item);
            }
            else
            {
                Buttons.Insert(first ? 0 : Buttons.Count(b => b.Id != Guid.Empty), item);
            }
        }

        public void ClearImages()
        {
            HiddenButtons.Clear();
            foreach (ImageItem item in Buttons.Where(b => b.Id != Guid.Empty).ToList())
            {
                Buttons.Remove(item);
            }
        }

        public void ResetSelection()
        {
            SelectedButton = null;
        }

        public bool IsOptionNewImageAllowed()
        {
            return SelectedButton == null || SelectedButton.Id == Guid.Empty;
        }

        public virtual bool CanEdit()
        {
            return m_editable;
        }

        public Collection<Bitmap> GetAnchorBitmaps()
        {
            return m_anchorBitmaps;
        }

        public Collection<Bitmap> GetStateBitmaps()
        {
            return StateBitmaps;
        }

        public Collection<ImageItem> GetButtons()
        {
            return Buttons;
        }

        public Collection<ImageItem> GetEnabledButtons()
        {
            return EnabledButtons;
        }

        public bool IsButtonSelected(ImageItem item)
        {
            return item == SelectedButton;
        }

        /// <summary>Whether the tool's buttons are shown; the view's expander button toggles it.</summary>
        public bool GetIsVisible()
        {
            return m_isVisible;
        }

        public void ToggleVisible()
        {
            m_isVisible = !m_isVisible;
        }

        public bool GetInTapMode()
        {
            return InTapMode;
        }

        public bool GetIsPaused()
        {
            return IsPaused;
        }

        public bool GetIsRunning()
        {
            return IsRunning;
        }
    }
}
