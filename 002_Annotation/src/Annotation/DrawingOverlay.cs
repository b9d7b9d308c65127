/*
 * Keeps a list of freehand annotation strokes over a TouchableImageView, draws them through the
 * view's matrix, and saves and loads them as "Stroke" XML elements. Points arrive through
 * AddPointToCurrentStroke and AddPointToLastStroke, and both go through GetLastStrokeList, which
 * reuses an empty trailing stroke or appends a new one. HandleNudge and ApplyPinAction work on the
 * tail of the list, from the last stroke that has points to the end. Both set the flag exposed as
 * IsDirty and ask the host view to redraw. WriteXml and ReadXml round-trip colour, width, recorded
 * scale and points for each stroke.
 */
using System;
using System.Xml;
using System.Linq;
using System.Collections;
using Android.Util;
using Android.Views;
using Android.Graphics;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using nornedex.Android.UI;

namespace Annotation
{
    public class DrawingOverlay : PinEditorBase, IMapTool
    {
        #region Members

        /// <summary>
        /// Backing field for IsDirty. The nudge and pen actions set it to true, and nothing in this
        /// class clears it.
        /// </summary>
        private Boolean _ShowFixState = false;
        /// <summary>
        /// Starts null. ReadXml, GetLastStrokeList and touch mode 2 create it, so every reader
        /// checks for null first.
        /// </summary>
        private Collection<MeasurePath>? _Strokes = null;
        /// <summary>
        /// SaveToDocument adds to this list, and ReadXml replaces it with an empty one.
        /// </summary>
        private Collection<XmlDocument>? _TempOldAnnotationsets = new Collection<XmlDocument>();
        private String? _ValorQuestionGUID = "";

        #endregion

        #region Properties

        public Boolean IsDirty
        {
            get { return _ShowFixState; }
            set { _ShowFixState = value; }
        }
        #endregion

        public DrawingOverlay()
            : base()
        {


        }

        public Guid GetLayerId()
        {
            return new Guid(valueAddintToolGuid);
        }

        /// <summary>
        /// Mode 0 toggles scribble mode against IsRunning, mode 1 only marks the overlay dirty,
        /// mode 2 clears all strokes and mode 3 removes the newest strokes. Only mode 1 returns
        /// true. Any other value returns false and changes nothing.
        /// </summary>
        public Boolean HandleNudge(int touchMode)
        {
            Android.Util.Log.Info(Constr.LOGTAG, "touchMode= " + touchMode.ToString());
            if (touchMode == 0)
            {
                this.SetScribbleMode(!this.IsRunning);
                this._ShowFixState = true;
            }
            else if (touchMode == 1)
            {
                this._ShowFixState = true;
                return true;
            }
            else if (touchMode == 2)
            {
                // Reinitialising first and replacing the list afterwards means the layer starts
                // mode 2 with no strokes, whatever AttachToView set up.
                this.AttachToView(this.HostView, false, this.SettingsElement);
                this.HasPattern = false;
                _Strokes = new Collection<MeasurePath>();
                this._ShowFixState = true;
                this.HostView.SuperInvalidate();
            }
            else if (touchMode == 3)
            {
                Android.Util.Log.Info(Constr.LOGTAG, "Remove new stroe");
                if (_Strokes == null)
                {
                    Android.Util.Log.Info(Constr.LOGTAG, "_Strokes = null");
                }
                else
                {
                    Android.Util.Log.Info(Constr.LOGTAG, "_Strokes = " + _Strokes.Count.ToString());
                }
                if (_Strokes != null)
                {
                    if (_Strokes.Count > 0)
                    {
                        // ix is the index of the last stroke that has points. For strokes A (5
                        // points), B (3) and C (0), ix is 1, so B and C are removed. If no stroke
                        // has points, ix is -1 and Math.Max turns it into 0, so every stroke is
                        // removed.
                        int ix = findFirstStrokeWithElements();
                        // Strokes are gathered into a separate collection first, so _Strokes is
                        // not changed while the loop is still indexing it.
                        Collection<MeasurePath> removeStrokes = new Collection<MeasurePath>();
                        for (int i = Math.Max(ix, 0); i < _Strokes.Count; i++)
                        {
                            removeStrokes.Add(_Strokes[i]);
                        }
                        foreach (MeasurePath tempStroke in removeStrokes)
                        {
                            _Strokes.Remove(tempStroke);
                        }
                        this.HostView.SuperInvalidate();
                    }
                }
                this._ShowFixState = true;
            }
            return false;
        }

        public string GetOverlayElementName()
        {
            return "Signatures";
        }
        public void AttachToView(TouchableImageView aImageImage, Boolean visible, XmlElement settingsXml)
        {
            int p = Android.Util.Log.Info(Constr.LOGTAG, "ShowAnnotations");
            // Initialises the base editor with this overlay's settings element. Scribble mode is
            // then forced on, so mode 0 of HandleNudge starts from the running state.
            this.Initialize(aImageImage, visible, 2131099827, this._ValorQuestionGUID, settingsXml, "Annotation");
            this.SetScribbleMode(true);
        }

        /// <summary>
        /// Draws each stroke as line segments between consecutive points. Strokes with fewer than
        /// two points draw nothing, which matches what WriteXml saves.
        /// </summary>
        public void DrawPins(Android.Graphics.Canvas c, Android.Graphics.Matrix matrix)
        {
            if (_Strokes != null)
            {
                foreach (MeasurePath stroke in _Strokes)
                {
                    if (stroke.Points != null)
                    {
                        if (stroke.Points.Count > 1)
                        {
                            // The width is scaled by the view scale recorded in PageNumber when
                            // the stroke was created. For example, width 4 recorded at scale 2
                            // gives a paint width of 8.
                            Paint paint = CreateStrokePaint(stroke.StrokeColor, stroke.StrokeWidth * stroke.PageNumber);
                            FloatPoint last = stroke.Points[0];
                            for (int i = 1; i < stroke.Points.Count; i++)
                            {
                                FloatPoint current = stroke.Points[i];
                                RectF inputRect = new RectF((float)Math.Min(last.X, current.X), (float)Math.Min(last.Y, current.Y), (float)Math.Max(last.X, current.X), (float)Math.Max(last.Y, current.Y));
                                RectF outputRect = new RectF();
                                matrix.MapRect(outputRect, inputRect);
                                float[] pointsForDrawing1 = new float[2];
                                // Points are stored in image coordinates. Each segment end is
                                // mapped through the matrix into canvas coordinates before
                                // drawing.
                                matrix.MapPoints(pointsForDrawing1, new float[] { last.X, last.Y });
                                float[] pointsForDrawing2 = new float[2];
                                matrix.MapPoints(pointsForDrawing2, new float[] { current.X, current.Y });
                                c.DrawLine(pointsForDrawing1[0], pointsForDrawing1[1], pointsForDrawing2[0], pointsForDrawing2[1], paint);
                                last = current;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first point of the first stroke that has any points, even a single-point
        /// stroke. If there is none, it returns (0, 0).
        /// </summary>
        public override FloatPoint GetPattern()
        {
            if (_Strokes != null)
            {
                foreach (MeasurePath stroke in _Strokes)
                {
                    if (stroke.Points != null)
                    {
                        if (stroke.Points.Count > 0)
                        {
                            return stroke.Points[0];
                        }
                    }
                }
            }
            return new FloatPoint(0, 0);
        }

        /// <summary>
        /// True as soon as the list holds any stroke, including an empty one that GetLastStrokeList
        /// appended.
        /// </summary>
        public Boolean HasPendingMeasure()
        {
            if (_Strokes != null)
            {
                if (_Strokes.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }
        public string GetOverlayName()
        {
            return "Value-Signature.xml";
        }

        /// <summary>
        /// Applies the newly selected pen's colour and width to the same tail of strokes that touch
        /// mode 3 would remove. With strokes A (5 points), B (3) and C (0), only B and C are
        /// recoloured.
        /// </summary>
        public Boolean ApplyPinAction(int penMode)
        {
            Boolean ret = this.SelectButton(penMode);
            if (_Strokes != null)
            {
                if (_Strokes.Count > 0)
                {
                    int ix = findFirstStrokeWithElements();
                    for (int i = Math.Max(ix, 0); i < _Strokes.Count; i++)
                    {
                        _Strokes[i].StrokeColor = this.PinColor;
                        _Strokes[i].StrokeWidth = this.PinSize;
                    }
                }
            }
            this._ShowFixState = true;
            this.HostView.SuperInvalidate();
            return ret;
        }

        /// <summary>
        /// Searches from the end of the list, despite its name, and returns the highest index whose
        /// stroke has at least one point. It returns -1 if there is none. Callers must make sure
        /// _Strokes is non-null, and every stroke needs a non-null Points list.
        /// </summary>
        private int findFirstStrokeWithElements()
        {
            int i = 0;
            while (i < _Strokes.Count)
            {
                int ix = _Strokes.Count - 1 - i;
                if (_Strokes[ix].Points.Count > 0)
                {
                    return ix;
                }
                i++;
            }
            return -1;
        }
        protected XmlElement WriteStroke(XmlElement parent, MeasurePath stroke)
        {
            XmlElement strokeXml = parent.OwnerDocument.CreateElement("Stroke");
            // The colour is stored as its ARGB integer, which ReadXml reads back through
            // GetColorAttribute.
            strokeXml.SetAttribute("paintColor", stroke.StrokeColor.ToArgb().ToString());
            strokeXml.SetAttribute("paintWidth", stroke.StrokeWidth.ToString());
            // The recorded view scale is saved so that ReadXml can rebuild PageNumber. It is also
            // passed to each point element.
            strokeXml.SetAttribute("paintOriginalScale", stroke.PageNumber.ToString());
            foreach (var ipoint in stroke.Points)
            {
                ShapeXml.AppendPointElement(strokeXml, "Point", ipoint, stroke.PageNumber);
            }
            parent.AppendChild(strokeXml);
            return strokeXml;
        }

        public void WriteXml(XmlElement settingsXml, int ASettingsItemIndex)
        {
            // Strokes with zero or one point are not written. A single tap therefore does not
            // survive a save and reload.
            XmlElement strokeList = this.AppendPinElement(settingsXml, this.GetOverlayElementName(), ASettingsItemIndex);
            if (_Strokes != null)
            {
                foreach (MeasurePath stroke in _Strokes)
                {
                    if (stroke.Points != null)
                    {
                        if (stroke.Points.Count > 1)
                        {
                            this.WriteStroke(strokeList, stroke);
                        }
                    }
                }
            }
        }
        public void ReadXml(XmlElement xS)
        {
            this.LoadSettings(xS);
            // Replaces the saved-document list, dropping documents added by SaveToDocument before
            // this load.
            _TempOldAnnotationsets = new Collection<XmlDocument>();
            IEnumerator aEnumerator = xS.SelectNodes("Stroke").GetEnumerator();
            {
                while (aEnumerator.MoveNext())
                {
                    var xStroke = (XmlElement)aEnumerator.Current;
                    // The list is created only when the first Stroke element is found. Loaded
                    // strokes are appended to any strokes already held, not swapped in for them.
                    if (_Strokes == null)
                    {
                        _Strokes = new Collection<MeasurePath>();
                    }
                    // Missing attributes fall back to the current pen's width and colour. The
                    // scale falls back to the pen size text.
                    MeasurePath stroke = new MeasurePath(ShapeXml.GetFloatAttribute(xStroke, "paintWidth", this.PinSize.ToString()), ShapeXml.GetColorAttribute(xStroke, "paintColor", this.PinColor.ToArgb()), ShapeXml.GetIntAttribute(xStroke, "paintOriginalScale", this.PinSize.ToString()));
                    Collection<FloatPoint> points = new Collection<FloatPoint>();
                    foreach (XmlElement xPoint in xStroke.SelectNodes("Point"))
                    {
                        points.Add(ShapeXml.ReadPoint(xPoint, stroke.PageNumber));
                    }
                    stroke.Points = points;
                    _Strokes.Add(stroke);
                }
            }
        }
        /// <summary>
        /// Only logs the event and always returns false. Strokes are built through the internal
        /// point methods instead.
        /// </summary>
        public Boolean HandleTouch(Android.Views.MotionEvent aEvent, FloatPoint p)
        {
            Android.Util.Log.Info(Constr.LOGTAG, "Annotation action= " + aEvent.Action.ToString() + ", Moding= " + this.IsPaused.ToString());
            if (aEvent.Action == MotionEventActions.Up)
            {
                Android.Util.Log.Info(Constr.LOGTAG, "Annotation action= " + aEvent.Action.ToString());
            }

            return false;
        }
        public void SaveToDocument(XmlDocument xXmlDoc)
        {
            this._TempOldAnnotationsets.Add(xXmlDoc);
        }
        internal void AddPointToCurrentStroke(IntPoint annotation)
        {
            int p = Android.Util.Log.Info(Constr.LOGTAG, "add annotation x= " + annotation.X.ToString() + ", y= " + annotation.Y.ToString());
            // Goes through GetLastStrokeList. Each call therefore reuses an empty last stroke, or
            // starts a new stroke if the last one already has points.
            this.GetLastStrokeList().Points.Add(new FloatPoint(annotation.X, annotation.Y));
        }

        internal void StartStroke(int value)
        {
            Android.Util.Log.Info(Constr.LOGTAG, "Add endLastStroke");
            // Calling GetLastStrokeList appends an empty stroke when the last stroke already has
            // points. The next added point then starts a separate stroke.
            MeasurePath tempStroke = this.GetLastStrokeList();
        }

        internal void AddPointToLastStroke(IntPoint annotation)
        {
            int p = Android.Util.Log.Info(Constr.LOGTAG, "move annotation x= " + annotation.X.ToString() + ", y= " + annotation.Y.ToString());
            // Appends to the last stroke whatever its contents, so moves extend the stroke that
            // was just started.
            this.GetLastMovingStrokeList().Points.Add(new FloatPoint(annotation.X, annotation.Y));
        }

        #region fields

        /// <summary>
        /// Returns the last stroke if it is still empty. Otherwise it appends a new stroke with the
        /// current pen colour and size. This keeps at most one empty stroke at the end of the list.
        /// </summary>
        private MeasurePath GetLastStrokeList()
        {
            Android.Util.Log.Info(Constr.LOGTAG, "GetLastStrokeList");
            if (this._Strokes == null)
            {
                this._Strokes = new Collection<MeasurePath>();
            }
            if (this._Strokes.Count > 0)
            {
                if (this._Strokes[this._Strokes.Count - 1].Points.Count == 0)
                {
                    return this._Strokes[this._Strokes.Count - 1];
                }
            }
            // A new stroke records the view's current scale, which DrawPins later uses to scale its
            // width.
            MeasurePath newStroke = new MeasurePath(this.PinSize, this.PinColor, this.HostView.ScaleQuickFix());
            this._Strokes.Add(newStroke);
            // Guarantees Points is non-null, because the drawing, saving and search code reads
            // Points.Count.
            if (newStroke.Points == null)
            {
                newStroke.Points = new Collection<FloatPoint>();
            }
            Android.Util.Log.Info(Constr.LOGTAG, "_Strokes.Count: " + this._Strokes.Count.ToString());
            return newStroke;
        }
        /// <summary>
        /// Unlike GetLastStrokeList, this never starts a new stroke unless the list is null or
        /// empty.
        /// </summary>
        private MeasurePath GetLastMovingStrokeList()
        {
            if ((this._Strokes == null) || (this._Strokes.Count == 0))
            {
                return GetLastStrokeList();
            }
            return this._Strokes[this._Strokes.Count - 1];
        }
        #endregion
    }
}
