/*
 * Collects a handwritten signature from touch input and can rebuild one from a Base64 blob. A Down
 * event goes to BeginStroke, which may ask PromptRequested for permission or clear the pad when
 * the touch lands in the caption corner. Move events go to ContinueStroke and drawOnePoint, which
 * draw segments into the off-screen buffer. Up goes to EndStroke, which archives the points in
 * _sigSet and raises StrokesChanged. The buffer is built lazily by checkBitmap and
 * InitializeDrawingSurface at the size last passed to SetSize, so SetSize has to run before the
 * buffer is rebuilt.
 */
using System;
using System.Xml;
using Android.Content;
using Android.Graphics;
using Android.Views;
using nornedex.General.Forms;
using nornedex.General.Utilities;
using App.Configuration;
using Annotation;

namespace App
{ 
    /// <summary>
    /// Touch-driven signature pad. Strokes are kept twice: as IntPoint[] arrays in _sigSet and as
    /// lines already drawn into _drawingBuffer, which OnDraw copies to the screen unchanged.
    /// </summary>
    public class SignatureView : Android.Views.View, IDisposable
    {
        /// <summary>
        /// Height used for the ink area when the width is 400 pixels or less (see
        /// _calculatePenAreaHeight).
        /// </summary>
        public const int DefaultHeight = 180;
        private const int Margin = 2;
        /// <summary>
        /// Header that readPenData expects at the start of a Base64 blob; blobs without it are read
        /// as headerless.
        /// </summary>
        public static char[] FileSignature = new char[] { 'A', 'N', 'D', 'Y' };
        /// <summary>
        /// Set by readPenData from a blob that has a valid header; only version 1 also carries a
        /// pen width.
        /// </summary>
        public int FormatVersion;
        public event EventHandler StrokesChanged;
        public event ChartPanel.ResultProvider PromptRequested;
        private Bitmap _drawingBuffer;
        private Canvas _drawingCanvas;
        private LineStyle _drawProperties;
        /// <summary>
        /// True whenever a page image was found; InitializeDrawingSurface still checks that
        /// sPenData exists on disk before using it.
        /// </summary>
        private bool usePreFillData;
        private string sPenData;
        private bool useFillImage;
        private string sFillImagePath;
        private int penWidth;
        /// <summary>
        /// Latched by createPreSignedEventArgs; once true, PromptRequested is no longer consulted
        /// and strokes are always allowed.
        /// </summary>
        private bool bControlDisabled;
        /// <summary>
        /// Set only by EnableDebugGrid. It limits the pad to one stroke, stamps a block of points
        /// on touch-down and changes how do_image_load draws the fill image.
        /// </summary>
        private bool bPDF24;
        private Bitmap iupSiteImage = null;
        private bool IsDrawing;
        /// <summary>
        /// Width and height set only by SetSize; used to size the drawing buffer and to bound the
        /// clear-zone hit test in BeginStroke.
        /// </summary>
        private int m_cachedWidth;
        private int m_cachedHeight;
        private int maxWidth;
        private int minWidth;
        private int minHeight;
        /// <summary>
        /// Null when the two-argument constructor is used; passed through to bitmap loading and
        /// DensityHelper.
        /// </summary>
        private LocationActivity controlData = null;
        private Guid formId;
        /// <summary>
        /// Multipliers applied to StartX and StartY; only do_image_load assigns them, and it sets
        /// them back to 1.
        /// </summary>
        private float wScale = 1;
        private float hScale = 1;
        /// <summary>
        /// Prompt drawn in the middle of a blank, filled surface; it is read from the BackColour
        /// attribute, with a resource string as the default.
        /// </summary>
        private string promptText;
        /// <summary>
        /// Cleared by DisablePrompts, which suppresses the centred prompt text on later surface
        /// rebuilds.
        /// </summary>
        private bool presetInkArea = true;
        /// <summary>
        /// Holds one IntPoint[] per finished stroke. RefreshLayout and StartX/StartY rely on every
        /// element being an IntPoint[].
        /// </summary>
        private System.Collections.ArrayList _sigSet = new System.Collections.ArrayList();
        /// <summary>
        /// Points of the stroke in progress; BeginStroke clears it, and EndStroke copies it into
        /// _sigSet and clears it again.
        /// </summary>
        private System.Collections.ArrayList _currentLine = new System.Collections.ArrayList();
        /// <summary>
        /// End of the last drawn segment, which becomes the start of the next segment in
        /// drawOnePoint.
        /// </summary>
        private IntPoint currentPoint = new IntPoint(0, 0);
        /// <summary>
        /// Bottom-right caption zone. It has zero width until a caption image is drawn, and a
        /// touch-down inside it clears the pad instead of starting a stroke.
        /// </summary>
        private Rect extensionArea = new Rect(0, 0, 0, 0);
        public int PenWidth
        {
            get
            {
                return penWidth;
            }
        }
        /// <summary>
        /// Without controlData, MaxWidth is not scaled by DisplayScale, and image loading receives
        /// a null activity.
        /// </summary>
        public SignatureView(Context context, XmlElement element) : this(context, element, null)
        {
        }
        public SignatureView(Context context, XmlElement element, LocationActivity controlData) : base(context)
        {
            this.controlData = controlData;
            // Kept hidden until SetSize makes the view visible, so it does not show before it has
            // a size.
            ViewHelpers.SetViewVisible(this, false);
            PageImage pageImage = PageImageLoader.Load(element);
            // The page image supplies both the pre-fill file path and the Guid exposed by ViewId.
            this.usePreFillData = (pageImage != null);
            if ((pageImage != null))
            {
                this.sPenData = pageImage.Path;
                this.formId = pageImage.Id;
            }
            // Allow a fill image to be specified (not just a page image)
            if (!String.IsNullOrEmpty(element.GetAttribute("Link.Image")))
            {
                this.useFillImage = true;
                // The attribute value is joined to the images directory with the platform
                // separator, giving for example "<images>/fill.png" for Link.Image="fill.png".
                sFillImagePath = Misc.GetImagesDirectory() + System.IO.Path.DirectorySeparatorChar + element.GetAttribute("Link.Image");
            }
            // Attribute defaults: PenWidth is 5, and MaxWidth, MinWidth and MinHeight are 0, which
            // ContentSize treats as not set. readPenData can later replace the pen width.
            this.penWidth = XmlHelper.GetIntAttribute(element, "PenWidth", 5);
            this._drawProperties = new LineStyle(Color.Black, penWidth);
            this.maxWidth = XmlHelper.GetIntAttribute(element, "MaxWidth", 0);
            this.minWidth = XmlHelper.GetIntAttribute(element, "MinWidth", 0);
            if (maxWidth > 0)
            {
                if ((XmlHelper.GetBoolAttribute(element, "InferImageHeightFromWidth", false)))
                {
                    // Only MaxWidth is scaled here. Without controlData (the two-argument
                    // constructor) it stays unscaled.
                    maxWidth = (int)(maxWidth * (controlData?.DisplayScale ?? 1));
                }
            }
            this.minHeight = XmlHelper.GetIntAttribute(element, "MinHeight", 0);
            this.promptText = XmlHelper.ReadAttribute(element, "BackColour", ConfiguredApplication.Instance.GetResourceString(Resource.String.ControlBackColour));
            // The view must be clickable and focusable to receive touch events and to take focus
            // when the pen goes down.
            this.Clickable = true;
            this.Focusable = true;
            this.FocusableInTouchMode = true;
            ViewHelpers.RequestFocusIfPresent(this);
        }
        /// <summary>
        /// Width comes from the first non-zero source: buffer width, MinWidth, view width minus two
        /// borders, then controlData width minus two borders; it is then capped at MaxWidth. Height
        /// comes from the buffer or the view, then MinHeight, then is derived from the width.
        /// Example: no buffer, view 600 wide with BorderWidth 1 gives a width of 598; if the view
        /// height is 0 and MinHeight is 0, height = (int)(0.45 × 598) = 269.
        /// </summary>
        public Dimensions ContentSize
        {
            get
            {
                int getWVM = 0;
                int getHVM = 0;
                if ((this._drawingBuffer != null))
                {
                    getWVM = this._drawingBuffer.Width;
                    getHVM = this._drawingBuffer.Height;
                }
                if ((getWVM == 0 && this.minWidth > 0))
                {
                    getWVM = this.minWidth;
                }
                if (getWVM == 0)
                {
                    getWVM = this.Width - 2 * App.Layout.BorderWidth;
                    getHVM = this.Height;
                }
                if (getWVM == 0)
                {
                    getWVM = ViewHelpers.GetWidth(controlData) - 2 * App.Layout.BorderWidth;
                }
                if (this.maxWidth > 0)
                {
                    if ((getWVM > this.maxWidth))
                    {
                        getWVM = maxWidth;
                    }
                }
                if (getHVM == 0 && this.minHeight > 0)
                {
                    getHVM = this.minHeight;
                }
                if (getHVM == 0)
                {
                    getHVM = _calculatePenAreaHeight(getWVM);
                }
                return new Dimensions(getWVM, getHVM);
            }
        }
        public System.Collections.ArrayList Strokes
        {
            get
            {
                return _sigSet;
            }
        }
        /// <summary>
        /// Widths above 400 give 45% of the width (500 gives 225); smaller widths get
        /// DefaultHeight. The two rules meet at 400, where (int)(0.45 × 401) is also 180.
        /// </summary>
        private int _calculatePenAreaHeight(int cWidth)
        {
            // Choose a reasonable minimum size, but make it larger,
            // if the area is sufficient
            int iHeight = DefaultHeight;
            if (cWidth > 400)
            {
                return (int)(0.45f * cWidth);
            }
            return iHeight;
        }
        /// <summary>
        /// Removes App.Layout.Margin from each side before deriving the height from the remaining
        /// width.
        /// </summary>
        public void SetWidth(int cWidth)
        {
            int iWidth = cWidth - 2 * App.Layout.Margin;
            int iHeight = _calculatePenAreaHeight(iWidth);
            SetSize(iWidth, iHeight);
        }
        /// <summary>
        /// The only writer of m_cachedWidth and m_cachedHeight. RefreshLayout and LoadFromBase64
        /// call this between dropping the buffer and calling checkBitmap, so the new buffer gets
        /// the new size.
        /// </summary>
        public void SetSize(int cWidth, int cHeight)
        {
            ViewHelpers.SetSize(this, cWidth, cHeight);
            m_cachedWidth = cWidth;
            m_cachedHeight = cHeight;
            ViewHelpers.SetViewVisible(this, true);
        }
        /// <summary>
        /// The first draw builds a filled surface if none exists; after that the buffer is copied
        /// as it is.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            checkBitmap(true);
            ViewHelpers.DrawBitmap(canvas, _drawingBuffer, 0, 0);
        }
        protected void OnPositionChanged(System.EventArgs eventArgs)
        {
        }
        /// <summary>
        /// Walks up the parent chain to the nearest FormLayout. Returns null if there is none, and
        /// then the touch lock is simply skipped.
        /// </summary>
        static FormLayout _findParentLayout(Android.Views.View view)
        {
            Android.Views.IViewParent parent = view.Parent;
            while ((parent != null))
            {
                if (parent is FormLayout)
                {
                    return (FormLayout)parent;
                }
                parent = parent.Parent;
            }
            return null;
        }
        /// <summary>
        /// When the view is disabled, events go straight to the base class. Actions other than
        /// Down, Up and Move are not handled here.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (Enabled)
            {
                if (e.Action == MotionEventActions.Down)
                {
                    // Consume this event, perform local drawing in response
                    BeginStroke(new IntPoint((int)e.GetX(), (int)e.GetY()));
                    // Restores touch-mode focusability, which may have been turned off elsewhere,
                    // before requesting focus.
                    if ((this.FocusableInTouchMode == false))
                    {
                        this.FocusableInTouchMode = true;
                    }
                    ViewHelpers.RequestFocusIfPresent(this);
                    FormLayout itsParent = _findParentLayout(this);
                    if ((itsParent != null))
                    {
                        // The parent form stops scrolling while the pen is down and scrolls
                        // again on lift, so the stroke is not taken as a scroll.
                        itsParent.TouchLocked = true;
                    }
                }
                else if (e.Action == MotionEventActions.Up)
                {
                    EndStroke(new IntPoint((int)e.GetX(), (int)e.GetY()));
                    FormLayout itsParent = _findParentLayout(this);
                    if ((itsParent != null))
                    {
                        itsParent.TouchLocked = false;
                    }
                }
                else if (e.Action == MotionEventActions.Move)
                {
                    ContinueStroke(new IntPoint((int)e.GetX(), (int)e.GetY()));
                }
            }
            return base.OnTouchEvent(e);
        }
        /// <summary>
        /// A Down that arrives while a stroke is active is ignored. Checks run in order: the debug
        /// one-stroke limit, the permission prompt, the clear zone, and then the new stroke.
        /// </summary>
        protected void BeginStroke(IntPoint p)
        {
            if ((this.IsDrawing == false))
            {
                if (this.bPDF24)
                {
                    if (this.Strokes.Count > 0) return;
                }
                // If ShowHours is false, no stroke starts. If ShowMinutes is also false, a message
                // is shown; for an XmlDocumentActivity it is a Yes/No dialog whose answer goes to
                // ForwardConfirm.
                DisplayFlags bPr = createPreSignedEventArgs;
                if (!bPr.ShowHours)
                {
                    if (!bPr.ShowMinutes)
                    {
                        String sText = ConfiguredApplication.Instance.GetResourceString(Resource.String.msgTouchTwice);
                        if ((this.controlData != null) && (this.controlData is XmlDocumentActivity))
                        {
                            sText = sText + StringDecoder.DecodeString(142379);
                            DialogHandle abc = ConfiguredApplication.ShowMessage(sText, this.controlData.Caption, DialogTheme.YesNo, DialogKind.Question, DialogOptions.MoreInfo, new EventHandler<DialogClickEventArgs>(((XmlDocumentActivity)this.controlData).ForwardConfirm));
                            return;
                        }
                        DialogHandle m = ConfiguredApplication.ShowMessage(sText);
                    }
                    return;
                }
                // Hit test against the caption corner, bounded by the cached size. Example: buffer
                // 600×270 with cropSize 48 gives the area (552,222)-(600,270), so a touch at
                // (570,250) clears every stroke and starts none.
                if (ViewHelpers.GetRectWidth(this.extensionArea) != 0)
                {
                    if ((p.X >= this.extensionArea.Left))
                    {
                        if ((p.Y >= this.extensionArea.Top))
                        {
                            // We're in the extension zone.
                            if ((p.X <= m_cachedWidth))
                            {
                                if ((p.Y <= m_cachedHeight))
                                {
                                    this.Clear();
                                    return;
                                }
                            }
                        }
                    }
                }
                // The touch-down point becomes both the segment start and the first point of the
                // new stroke.
                this.currentPoint.X = p.X;
                this.currentPoint.Y = p.Y;
                this._currentLine.Clear();
                int ts = this._currentLine.Add(this.currentPoint);
                if ((this.bPDF24))
                {
                    // x and y run from -10 to 9, so the +1 offsets cover -9 to +10. That draws 400
                    // segments in a 20×20 block, and each point is appended to the stroke.
                    for (var x = -10; x < 10; x++)
                    {
                        for (var y = -10; y < 10; y++)
                        {
                            drawOnePoint(p.X + x + 1, p.Y + y + 1);
                        }
                    }
                }
                // Set last so that ContinueStroke and EndStroke act only after a stroke has been
                // accepted.
                this.IsDrawing = true;
            }
        }
        /// <summary>
        /// The Up coordinate is not recorded; the last Move point ends the stroke. A tap with no
        /// Move stores a one-point stroke. Subscribers to StrokesChanged are notified after the
        /// stroke is stored.
        /// </summary>
        protected void EndStroke(IntPoint p)
        {
            if ((this.IsDrawing))
            {
                this.IsDrawing = false;
                // Copies points into a fresh array so the shared _currentLine can be reused.
                // IntPoint fields are assigned per element, which requires it to be a value type.
                IntPoint[] _myPointArray = new IntPoint[this._currentLine.Count];
                var _loopTo = this._currentLine.Count - 1;
                for (int ts = 0; ts <= _loopTo; ts++)
                {
                    IntPoint cp = (IntPoint)this._currentLine[ts];
                    _myPointArray[ts].X = cp.X;
                    _myPointArray[ts].Y = cp.Y;
                }
                this._sigSet.Add(_myPointArray);
                this._currentLine.Clear();
                penAreaBordersExpanded();
            }
        }
        /// <summary>
        /// Moves are ignored unless BeginStroke accepted the stroke.
        /// </summary>
        protected void ContinueStroke(IntPoint p)
        {
            if ((this.IsDrawing))
            {
                drawOnePoint(p.X, p.Y);
            }
        }
        /// <summary>
        /// Appends the point, then draws from the previous point into the off-screen canvas, not
        /// the screen. It then advances currentPoint and invalidates so that OnDraw copies the
        /// buffer to the screen.
        /// </summary>
        private void drawOnePoint(int newX, int newY)
        {
            int ts = this._currentLine.Add(new IntPoint(newX, newY));
            ViewHelpers.DrawLine(_drawingCanvas, _drawProperties, currentPoint.X, currentPoint.Y, newX, newY);
            currentPoint.X = newX;
            currentPoint.Y = newY;
            this.Invalidate();
        }
        /// <summary>
        /// With no handler, it latches bControlDisabled and allows drawing, so a handler attached
        /// later is never asked. With a handler, a ShowHours result of true is latched; a result of
        /// false means the handler is asked again on the next Down.
        /// </summary>
        private DisplayFlags createPreSignedEventArgs
        {
            get
            {
                if (this.bControlDisabled)
                {
                    return new DisplayFlags(true, true);
                }
                if (this.PromptRequested == null)
                {
                    this.bControlDisabled = true;
                    return new DisplayFlags(true, true);
                }
                else
                {
                    DisplayFlags pseArg = this.PromptRequested();
                    this.bControlDisabled = pseArg.ShowHours;
                    return pseArg;
                }
            }
        }
        /// <summary>
        /// Rebuilds a filled surface and empties the stored strokes. It does not reset IsDrawing or
        /// _currentLine, and it does not raise StrokesChanged.
        /// </summary>
        public void Clear()
        {
            this._sigSet.Clear();
            InitializeDrawingSurface(true); // Reset to a blank canvas
            Invalidate();
        }
        public Dimensions GetContentSize()
        {
            return ContentSize;
        }
        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            RefreshLayout();
            Invalidate();
        }
        /// <summary>
        /// Once anything has been signed, the buffer and its ink are kept. Dropping the buffer
        /// first stops ContentSize from reusing the old buffer dimensions.
        /// </summary>
        public void RefreshLayout()
        {
            if (this._sigSet.Count == 0) // only do this if we have never signed
            {
                this._drawingBuffer = null;
                Dimensions viewZoneSize = GetContentSize();
                SetSize(viewZoneSize.Width, viewZoneSize.Height);
                checkBitmap(true);
            }
        }
        /// <summary>
        /// Layout: an optional header (FileSignature, an int32 version and, for version 1, an int32
        /// pen width), then int32 width, int32 height, int32 stroke count, and for each stroke an
        /// int32 point count followed by int32 X,Y pairs. A width or height of 0 takes the current
        /// content size, which still sees the old buffer. bEnableControl chooses the fill and the
        /// final Enabled state.
        /// </summary>
        public void LoadFromBase64(String Base64, bool bEnableControl)
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(Convert.FromBase64String(Base64)))
            {
                System.IO.BinaryReader br = new System.IO.BinaryReader(ms);
                readPenData(br, _drawProperties.Color);
                int cWidth = br.ReadInt32();
                int cHeight = br.ReadInt32();
                if (cWidth == 0) cWidth = GetContentSize().Width;
                if (cHeight == 0) cHeight = GetContentSize().Height;
                this._drawingBuffer = null;
                SetSize(cWidth, cHeight);
                checkBitmap(bEnableControl);
                Int32 nLines = br.ReadInt32();
                // Earlier strokes are discarded only after the new surface exists; each loaded
                // stroke is redrawn as segments between consecutive points.
                this._sigSet.Clear();
                var _loopTo = nLines - 1;
                for (int iner = 0; iner <= _loopTo; iner++)
                {
                    int nPoints = br.ReadInt32();
                    IntPoint[] _myPointArray = new IntPoint[nPoints];
                    // Placeholders only; no segment is drawn for the first point of a stroke
                    // (inerj == 0).
                    int prevX = -1;
                    int prevY = -1;
                    var _loopTo1 = nPoints - 1;
                    for (int inerj = 0; inerj <= _loopTo1; inerj++)
                    {
                        Int32 pnX = br.ReadInt32();
                        Int32 pnY = br.ReadInt32();
                        if (inerj > 0)
                        {
                            ViewHelpers.DrawLine(_drawingCanvas, _drawProperties, prevX, prevY, pnX, pnY);
                        }
                        _myPointArray[inerj].X = pnX;
                        _myPointArray[inerj].Y = pnY;
                        prevX = pnX;
                        prevY = pnY;
                    }
                    this._sigSet.Add(_myPointArray);
                }
                Enabled = bEnableControl;
            }
        }
        /// <summary>
        /// Reads the signature characters with the reader's encoding. On a mismatch on a seekable
        /// stream, it rewinds to 0 and returns, so the data is read as headerless starting at the
        /// width. A MemoryStream can seek, so LoadFromBase64 never reaches the throw. Versions
        /// other than 1 keep the current pen width, and the line colour is taken from hardColor.
        /// </summary>
        private void readPenData(System.IO.BinaryReader BR, Color hardColor)
        {
            bool badHeader = false;
            char[] specHeader = BR.ReadChars(FileSignature.GetLength(0));
            if (specHeader.Length != FileSignature.GetLength(0))
            {
                badHeader = true;
            }
            else
            {
                for (var i = 0; i < FileSignature.GetLength(0); i++)
                {
                    if (specHeader[i] != FileSignature[i])
                    {
                        badHeader = true;
                        break;
                    }
                }
            }
            if (badHeader)
            {
                if ((BR.BaseStream.CanSeek == true))
                {
                    BR.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
                    return;
                }
                throw new Exception(StringDecoder.DecodeString(142426));
            }
            this.FormatVersion = BR.ReadInt32();
            if (FormatVersion == 1) // these are the bits we can read
            {
                this.penWidth = BR.ReadInt32();
                this._drawProperties = new LineStyle(hardColor, penWidth);
            }
        }
        public Bitmap ContentBitmap
        {
            get
            {
                return _drawingBuffer;
            }
        }
        /// <summary>
        /// Does nothing when no buffer exists. Otherwise it saves everything drawn, including any
        /// fill image, border, prompt and caption.
        /// </summary>
        public void SaveToFile(string sImagePath)
        {
            if ((this._drawingBuffer != null))
            {
                ViewHelpers.SaveBitmap(_drawingBuffer, sImagePath);
            }
        }
        /// <summary>
        /// performFill matters only when a buffer has to be built; an existing buffer is left as it
        /// is.
        /// </summary>
        private void checkBitmap(bool performFill)
        {
            if ((_drawingBuffer == null))
            {
                InitializeDrawingSurface(performFill);
            }
        }
        /// <summary>
        /// In normal mode the whole image is stretched over the buffer. In debug mode a fixed
        /// source rectangle is drawn instead and the start scales are reset to 1. Either way, the
        /// line style then becomes red, so later strokes draw in red.
        /// </summary>
        private void do_image_load(LocationActivity activity, string fillImagePath)
        {
            Bitmap bmp = ViewHelpers.LoadBitmapCached(activity, fillImagePath);
            Rect source = new Rect(0, 0, bmp.Width, bmp.Height);
            Rect dest = new Rect(0, 0, this._drawingBuffer.Width, this._drawingBuffer.Height);
            if ((!bPDF24))
            {
                ViewHelpers.DrawBitmap(_drawingCanvas, bmp, dest, source);
            }
            else
            {
                Rect clipper = new Rect(300, 300, 940, 780);
                _drawingCanvas.DrawBitmap(bmp, clipper, dest, null);
                wScale = 1f;
                hScale = 1f;
            }
            this._drawProperties = new LineStyle(Color.Red);
        }
        /// <summary>
        /// Takes effect on the next surface rebuild, such as Clear or RefreshLayout.
        /// </summary>
        public void DisablePrompts()
        {
            presetInkArea = false;
        }
        public void EnableDebugGrid()
        {
            bPDF24 = true;
        }
        /// <summary>
        /// Frees the old bitmap first. The caption zone is reset, so a rebuild that draws no
        /// caption also leaves no clear zone.
        /// </summary>
        private void InitializeDrawingSurface(bool performFill)
        {
            if ((_drawingBuffer != null)) // clear out the buffer
            {
                _drawingBuffer.Dispose();
                _drawingBuffer = null;
            }
            _drawingBuffer = ViewHelpers.CreateBlankBitmap(m_cachedWidth, m_cachedHeight);
            _drawingCanvas = ViewHelpers.CreateCanvas(_drawingBuffer);
            extensionArea = new Rect(0, 0, 0, 0);
            // The pre-fill image, or else the Link.Image fill, applies on a filled rebuild. A
            // missing file falls through to the blank bordered surface.
            if ((this.usePreFillData && performFill && System.IO.File.Exists(this.sPenData)))
            {
                // We have a pre filled image - select this as the output
                do_image_load(controlData, this.sPenData);
            }
            else if ((useFillImage && performFill && System.IO.File.Exists(this.sFillImagePath)))
            {
                do_image_load(controlData, this.sFillImagePath);
            }
            else
            {
                // Blank surface: a white fill, a black 2-pixel frame, then the prompt if prompts
                // are enabled.
                NullValue theButtonPaint = new NullValue(Color.White);
                ViewHelpers.DrawBorder(_drawingCanvas, theButtonPaint, 0, 0, m_cachedWidth, m_cachedHeight);
                LineStyle theBorderStyle = new LineStyle(Color.Black, 2f);
                Rect borderRect = new Rect(0, 0, m_cachedWidth, m_cachedHeight);
                ViewHelpers.FillRect(_drawingCanvas, theBorderStyle, borderRect);
                theBorderStyle.Dispose();
                if ((this.presetInkArea))
                {
                    // With performFill false (for example, LoadFromBase64 with a disabled
                    // control), the post-draw comment replaces the configured prompt.
                    string thePromptString = performFill ? promptText : ConfiguredApplication.Instance.GetResourceString(Resource.String.msgSignaturePostDrawComment);
                    using (NullValue thePromptPaint = new NullValue(Color.LightGray))
                    {
                        Annotation.ItemInfo controlStyle = ViewHelpers.GetStyleValue(this);
                        // Starts at ScaleFactor × 2 and shrinks by 1 until the text fits within
                        // the width minus 20 pixels. The text is then drawn at x = (width −
                        // textWidth)/2 and y = (height + textHeight)/2.
                        float fSize = ConfiguredApplication.theApp.ScaleFactor * 2f;
                        Annotation.ItemInfo theFont = ViewHelpers.CreateStyleValue(controlStyle.Label, fSize, Annotation.ItemStyle.Dip);
                        FloatSize f = Annotation.TextMeasurer.MeasureOnCanvas(_drawingCanvas, thePromptString, theFont);
                        while ((f.Width > (m_cachedWidth - 20)))
                        {
                            fSize = fSize - 1;
                            theFont = ViewHelpers.CreateStyleValue(controlStyle.Label, fSize, Annotation.ItemStyle.Dip);
                            f = Annotation.TextMeasurer.MeasureOnCanvas(_drawingCanvas, thePromptString, theFont);
                        }
                        ViewHelpers.DrawLabel(_drawingCanvas, thePromptString, theFont, thePromptPaint, (m_cachedWidth - f.Width) / 2f, (m_cachedHeight + f.Height) / 2f);
                    }
                }
                theButtonPaint.Dispose();
            }
            if (performFill)
            {
                // If Signature_Caption.png exists, it is drawn in a square of max(ToPixels(0.5),
                // image height) in the bottom-right corner, and that square becomes the clear
                // zone. Example: buffer 600×270, image height 48, ToPixels 40 gives cropSize 48
                // and the rectangle (552,222,600,270).
                string sSignatureFieldCaptionFile = Misc.GetImagesDirectory() + System.IO.Path.DirectorySeparatorChar + "Signature_Caption.png";
                if (System.IO.File.Exists(sSignatureFieldCaptionFile))
                {
                    iupSiteImage = ViewHelpers.LoadBitmapCached(controlData, sSignatureFieldCaptionFile);
                    int iupImageSize = DensityHelper.ToPixels(controlData, 0.5f);
                    Rect source = new Rect(0, 0, iupSiteImage.Width, iupSiteImage.Height);
                    int cropSize = System.Math.Max(iupImageSize, iupSiteImage.Height);
                    extensionArea = new Rect(_drawingBuffer.Width - cropSize, _drawingBuffer.Height - cropSize, _drawingBuffer.Width, _drawingBuffer.Height);
                    ViewHelpers.DrawBitmap(_drawingCanvas, iupSiteImage, extensionArea, source);
                }
            }
        }
        /// <summary>
        /// Raises StrokesChanged; EndStroke is its only caller.
        /// </summary>
        private void penAreaBordersExpanded()
        {
            if (StrokesChanged != null)
            {
                StrokesChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Frees the buffer. A later OnDraw would build a fresh one through checkBitmap.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (_drawingBuffer != null)
            {
                _drawingBuffer.Dispose();
                _drawingBuffer = null;
            }
        }
        /// <summary>
        /// Id of the page image; Guid.Empty when the element had none.
        /// </summary>
        public Guid ViewId
        {
            get
            {
                return formId;
            }
        }
        /// <summary>
        /// X of the first point of the first stroke, times wScale and truncated by the int cast; 0
        /// when there are no strokes. Example: first point (120,40) with wScale 1 gives 120.
        /// </summary>
        public int StartX
        {
            get
            {
                int iReturn = 0;
                if (_sigSet != null)
                {
                    if (_sigSet.Count > 0)
                    {
                        IntPoint[] p = _sigSet[0] as IntPoint[];
                        if (p != null && p.Length > 0)
                        {
                            iReturn = p[0].X;
                        }
                        return (int)(iReturn * wScale);
                    }
                }
                return iReturn;
            }
        }
        /// <summary>
        /// Same rule as StartX, using Y and hScale: the first point (120,40) with hScale 1 gives
        /// 40.
        /// </summary>
        public int StartY
        {
            get
            {
                int iReturn = 0;
                if (_sigSet != null)
                {
                    if (_sigSet.Count > 0)
                    {
                        IntPoint[] p = _sigSet[0] as IntPoint[];
                        if (p != null && p.Length > 0)
                        {
                            iReturn = p[0].Y;
                        }
                        return (int)(iReturn * hScale);
                    }
                }
                return iReturn;
            }
        }
    }
}
