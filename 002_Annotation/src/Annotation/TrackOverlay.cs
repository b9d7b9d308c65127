/*
 * Records a track on an image view: the first tap fixes a start point (Pattern), each later tap
 * appends a point, and every consecutive pair of points forms a leg drawn as a line. Ratings
 * passed to SaveToDocument are kept in _ratings and matched to legs by position, so rating i
 * belongs to the leg ending at _coordinates[i]. DrawPins, WriteXml and HasPendingMeasure all read
 * these two lists, while HandleTouch, HandleNudge and ReadXml extend or rebuild them. Nudge
 * commands toggle scribble mode, clear the track or undo the last step.
 */
using Android.Views;
using System;
using System.Collections.ObjectModel;
using nornedex.Android.UI;
using Android.Graphics;
using Android.Widget;
using System.Xml;

namespace Annotation {
    public class TrackOverlay : PinEditorBase, IMapTool {

        /// <summary>
        /// Set when a point is added or read, and cleared by a full reset or by undoing the last
        /// point; drawing and HasPendingMeasure require it together with HasPattern.
        /// </summary>
        bool _hasPoints = false;
        Collection<FloatPoint> _coordinates = new Collection<FloatPoint>();
        /// <summary>
        /// One document per rated leg, in the order SaveToDocument received them, so index i lines
        /// up with _coordinates[i].
        /// </summary>
        Collection<XmlDocument> _ratings = new Collection<XmlDocument>();

        string _nodeStyle = Strings.Get(4729);

        public TrackOverlay() {
        }

        public Guid GetGuid() => new Guid(Strings.Get(5435));

        bool RatingEnabled() => ReadBool(Strings.Get(4166), Strings.Get(2930));

        /// <summary>
        /// Command 0 toggles scribble mode, 2 clears the whole track and 3 undoes one step. Only
        /// command 1 returns true, and any other value does nothing.
        /// </summary>
        public bool HandleNudge(int command) {
            if (command == 0) {
                SetScribbleMode(!IsRunning);
            } else if (command == 1) {
                return true;
            } else if (command == 2) {
                AttachToView(HostView, false, SettingsElement);
                HasPattern = false;
                _hasPoints = false;
                // Clearing replaces the point list and the rating list, so no earlier rating
                // is matched to the legs drawn after the clear.
                _coordinates = new Collection<FloatPoint>();
                _ratings = new Collection<XmlDocument>();
                HostView.SuperInvalidate();
            } else if (command == 3) {
                // Undo removes the newest point first; once no points remain, the next undo drops
                // the start point itself.
                if (_coordinates != null && _coordinates.Count > 0) {
                    _coordinates.RemoveAt(_coordinates.Count - 1);
                    if (_coordinates.Count == 0) {
                        _hasPoints = false;
                    }
                    HostView.SuperInvalidate();
                } else {
                    HasPattern = false;
                    HostView.SuperInvalidate();
                }
            }

            return false;
        }

        public string GetOverlayElementName() => Strings.Get(3512);

        public void AttachToView(TouchableImageView view, bool readOnly, XmlElement settings) {
            Initialize(view, readOnly, 2131099816, _nodeStyle, settings, Strings.Get(5512));
        }

        public void DrawPins(Canvas canvas, Matrix zoomPanMatrix) {
            if (HasPattern) {
                if (_hasPoints) {

                    // Create a paint object to use later
                    Paint paint = CreateStrokePaint();

                    // Draw the markers.
                    for (int markerIndex = 0; markerIndex < _coordinates.Count; ++markerIndex) {

                        // Define the markers as Android.Graphics.RectF objects.
                        FloatPoint markerA = (markerIndex == 0) ? Pattern : _coordinates[markerIndex - 1];
                        // Leg i runs from the previous point, or from Pattern when i is 0, to
                        // _coordinates[i]. With Pattern P and points [A, B], the loop draws P to A
                        // and then A to B.
                        FloatPoint markerB = _coordinates[markerIndex];
                        RectF rectF = new RectF(
                            Math.Min(markerA.X, markerB.X),
                            Math.Min(markerA.Y, markerB.Y),
                            Math.Max(markerA.X, markerB.X),
                            Math.Max(markerA.Y, markerB.Y));

                        // Transform the RectF objects according to the current zoom and pan transformation.
                        RectF rectangleF = new RectF();
                        bool doesOutputRectangleContainEmptyPoints =
                            zoomPanMatrix.MapRect(rectangleF, rectF);

                        // Transform the points to screen space for drawing.
                        float[] points = new float[2];
                        // The endpoints are mapped from image coordinates to screen coordinates by
                        // the current zoom and pan matrix, so the line follows the view as it is
                        // zoomed or panned.
                        zoomPanMatrix.MapPoints(points, new float[] { markerA.X, markerA.Y });
                        float[] points2 = new float[2];
                        zoomPanMatrix.MapPoints(points2, new float[] { markerB.X, markerB.Y });
                        canvas.DrawLine(points[0], points[1], points2[0], points2[1], paint);


                        if (_ratings != null) {
                            if (markerIndex < _ratings.Count) {
                                // The label comes from rating i, so it appears only on legs whose
                                // rating holds a node with a non-empty value; the suffix string is
                                // appended to that value.
                                XmlNode rnode = _ratings[markerIndex].SelectSingleNode(Strings.Get(4597));
                                if (rnode != null) {
                                    if (!string.IsNullOrEmpty(rnode.Value)) {

                                        DrawLabelBox(
                                            canvas,
                                            new IntPoint(
                                                (int)points[0],
                                                (int)points[1]),
                                            new IntPoint(
                                                (int)points2[0],
                                                (int)points2[1]),
                                            rnode.Value + Strings.Get(4289),
                                            paint);

                                    }
                                }
                            }
                        }


                    }

                }
            }
        }

        /// <summary>
        /// Returns true once a start point and at least one leg exist, and either a rating has been
        /// saved or rating is switched off in settings. With rating on and no rating saved, it
        /// stays false.
        /// </summary>
        public bool HasPendingMeasure() {
            if (HasPattern) {
                if (_hasPoints) {
                    if (_ratings.Count > 0 || !RatingEnabled()) {
                        return true;
                    }
                }
            }

            return false;
        }

        public string GetLayerName() => Strings.Get(3114);

        public bool ApplyPinAction(int command) {
            return SelectButton(command);
        }

        /// <summary>
        /// Writes each point as a child of the pin element. When rating is enabled and a rating
        /// exists at the same index containing the selected element, that element's inner XML is
        /// copied into a rating element under the point. Points without a matching rating get no
        /// rating element.
        /// </summary>
        public void WriteXml(XmlElement parent, int count) {
            XmlElement trip = AppendPinElement(parent, GetOverlayElementName(), count);

            int i = 0;
            if (_ratings != null) {
                foreach (FloatPoint t in _coordinates) {
                    XmlElement stage = ShapeXml.AppendPointElement(trip, Strings.Get(4292), t, count);
                    if (RatingEnabled()) {
                        XmlElement rating = stage.OwnerDocument.CreateElement(Strings.Get(4303));
                        if (i < _ratings.Count) {
                            if (_ratings[i].SelectSingleNode(Strings.Get(5555)) is XmlElement re) {
                                rating.InnerXml = re.InnerXml;
                                XmlNode n = stage.AppendChild(rating);
                            }
                        }
                    }
                    i++;
                }
            }
        }

        public void ReadXml(
            XmlElement el) {

            // Both lists are replaced, so loading discards any track already held in memory.
            LoadSettings(el);

            _coordinates = new Collection<FloatPoint>();
            _ratings = new Collection<XmlDocument>();

            foreach (XmlElement xreg in el.SelectNodes(Strings.Get(4292))) {
                _coordinates.Add(ShapeXml.ReadPoint(xreg, 1));
                _hasPoints = true;
                // A rating is added only for points that carry one, so positions in _ratings line
                // up with points only while every earlier point also had a rating.
                if (xreg.SelectSingleNode(Strings.Get(4303)) is XmlElement r) {
                    XmlDocument x = new XmlDocument();
                    x.LoadXml(r.OuterXml);
                    _ratings.Add(x);
                }
            }
        }

        void ShowFocusHint() => ShowHint(_nodeStyle);

        /// <summary>
        /// Acts only on release. Outside tap mode the hint is shown. The first tap sets the start
        /// point and shows a toast. Each later tap appends a point and, when rating is enabled,
        /// shows the new leg's distance using the view's metres per pixel. Returns true only when a
        /// point was added.
        /// </summary>
        public bool HandleTouch(MotionEvent e, FloatPoint trueMouseDown) {
            if (e.Action == MotionEventActions.Up) {

                // A tap only takes effect when InTapMode is set. Otherwise the focus hint is shown
                // and the tap is ignored.
                if (!InTapMode) {
                    ShowFocusHint();
                } else if (!HasPattern) {
                    Android.Widget.Toast.MakeText(HostView.Context, Strings.Get(5582), ToastLength.Short).Show();
                    HasPattern = true;
                    Pattern = HostView.GetAbsolutePointF(trueMouseDown);
                } else {
                    _hasPoints = true;
                    FloatPoint opt = HostView.GetAbsolutePointF(trueMouseDown);
                    _coordinates.Add(opt);
                    // The new leg starts at Pattern when this is the first point, and otherwise at
                    // the point before it.
                    FloatPoint ooff = _coordinates.Count == 1 ? Pattern : _coordinates[_coordinates.Count - 2];
                    if (RatingEnabled()) {
                        ShapeXml.ShowDistance(ooff, opt, HostView.MetresPerPixel, HostView);
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Ratings are appended in call order, and each one's position decides which leg it labels
        /// and which point it is written under.
        /// </summary>
        public void SaveToDocument(XmlDocument rating) {
            _ratings.Add(rating);
        }
    }
}
