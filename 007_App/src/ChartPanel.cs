/*
 * Wraps a signature-drawing view as a form field built from an XML element, and stores its pen
 * strokes as a Base64 string of binary data. The constructor sizes the view and subscribes to its
 * stroke-change event. On the first stroke change the panel asks the hosting XmlDocumentActivity
 * to apply or load state, depending on the element's "hitMode" attribute, records the signing time
 * and notifies the root. GetValue encodes the strokes through EncodeSeries, and
 * SetValue(XmlElement) restores both strokes and signing time. BuildXml writes the time back, plus
 * position attributes once CommitChanges has run.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections;
using Android.Views;
using Android.Widget;
using nornedex;
using nornedex.Android.UI;
using nornedex.General.Utilities;
using Annotation;
namespace App {
    public class ChartPanel : PickerFieldBase {
        public delegate DisplayFlags ResultProvider();

        public enum DisplayState {
            Hidden=0x00000001,
            Shown,
            Minimized,
        };

        public enum LayoutMode {
            Automatic=0x00000001,
            Fixed,
            Stretched,
        }

        /// <summary>
        /// Set at the end of the first stroke-change handling, so later change events return at
        /// once.
        /// </summary>
        bool strokesHandled;
        /// <summary>
        /// Set only by CommitChanges; it makes BuildXml add the view id and offset start
        /// coordinates.
        /// </summary>
        bool debugGridEnabled;
        /// <summary>
        /// Written into the encoded header. EncodeStrokes also passes it as the scale, so with
        /// value 1 coordinates are stored unscaled.
        /// </summary>
        const int FormatVersion = 1;
        /// <summary>
        /// A height of -1 tells the main constructor to set only the view's width.
        /// </summary>
        public ChartPanel(ControlNode node, XmlElement element, int width): this(node, element, width, -1) {
        }

        /// <summary>
        /// MinValue means no signing time yet; RecordSignedTime and BuildXml both test for it.
        /// </summary>
        DateTime signedTime = DateTime.MinValue;
        public ChartPanel(ControlNode node, XmlElement element, int width, int height): base(node, element, ViewHelpers.CreateXmlView(node, element, width, height), false) {
            setWidgetSize(MainView);
            SignatureView signatureView = (SignatureView) MainView;
            if (height == -1) {
                signatureView.SetWidth(width);
            }
            else {
                signatureView.SetSize(width, height);
            }

            // The prompt handler is attached only when "checkLocation" maps to Shown or Minimized.
            if (CheckLocationState != DisplayState.Hidden) {
                signatureView.PromptRequested += GetDisplayFlags;
            }

            signatureView.StrokesChanged += OnStrokesChanged;
        }

        void OnStrokesChanged(object sender, EventArgs e) {
            if (strokesHandled) {
                return;
            }

            XmlDocumentActivity activity = Activity as XmlDocumentActivity;
            // Automatic mode calls neither ApplyState nor LoadStateFor, but still records the time
            // and notifies the root.
            LayoutMode mode = ParseLayoutMode(xmlElement);
            if (mode == LayoutMode.Fixed) {
                if (activity != null) {
                    activity.ApplyState(this);
                }
            }
            else if (mode == LayoutMode.Stretched) {
                if (activity != null) {
                    activity.LoadStateFor(this);
                }
            }
            RecordSignedTime();
            if (activity != null) {
                activity.Root.NotifyChanged(this, -1);
            }

            // Set last, so if any earlier step throws, the next change event runs the handling
            // again.
            strokesHandled = true;
        }

        internal void Reload() {
            if (MainView != null) {
                ((SignatureView) MainView).DisablePrompts();
            }
        }

        internal void CommitChanges() {
            if (MainView != null) {
                ((SignatureView) MainView).EnableDebugGrid();
                debugGridEnabled = true;
            }
        }

        /// <summary>
        /// Keeps only the first time, so a time restored by SetValue(XmlElement) is not replaced by
        /// a later stroke.
        /// </summary>
        void RecordSignedTime() {
            if (signedTime == DateTime.MinValue) {
                signedTime = DateTime.Now;
            }
        }

        public SignatureView GetModel() {
            return (SignatureView) MainView;
        }

        /// <summary>
        /// Without an XmlDocumentActivity host it returns DisplayFlags(true, true).
        /// </summary>
        DisplayFlags GetDisplayFlags() {
            XmlDocumentActivity activity = Activity as XmlDocumentActivity;
            if (activity != null) {
                return activity.ResolveNavigation(this, CheckLocationState);
            }

            return new DisplayFlags(true, true);
        }

        /// <summary>
        /// The attribute defaults to "Default", and any unmatched text maps to Hidden. Two
        /// spellings both give Minimized, and matching is case-sensitive.
        /// </summary>
        DisplayState CheckLocationState {
            get {
                string setting = ReadAttribute("checkLocation", "Default");
                if (setting == "LaterOfTabletOrHost") {
                    return DisplayState.Shown;
                }
                else if (setting == "SoonerOfTabletOrHost" || setting == "SooonerOfTabletOrHost") {
                    return DisplayState.Minimized;
                }
                else {
                    return DisplayState.Hidden;
                }
            }
        }

        /// <summary>
        /// A missing or empty attribute counts as "Default", giving Automatic, as does any other
        /// text.
        /// </summary>
        public static LayoutMode ParseLayoutMode(XmlElement element) {
            string mode = element.GetAttribute("hitMode");
            if (String.IsNullOrEmpty(mode)) {
                mode = "Default";
            }

            if (mode == "StartEnd") {
                return LayoutMode.Fixed;
            }
            else if (mode == "String") {
                return LayoutMode.Stretched;
            }
            else {
                return LayoutMode.Automatic;
            }
        }

        /// <summary>
        /// A pad with no strokes yields "", so nothing is encoded for a blank signature.
        /// </summary>
        public override string GetValue() {
            if (((SignatureView) MainView).Strokes.Count > 0) {
                return EncodeStrokes();
            }
            else {
                return "";
            }
        }

        public override XmlElement BuildXml(XmlDocument document) {
            XmlElement element = base.BuildXml(document);
            // The time is written only if it was recorded and the element's value attribute, the
            // same key SetValue(XmlElement) reads strokes from, is non-empty.
            if (signedTime != DateTime.MinValue) {
                if (element.GetAttribute(StringDecoder.DecodeString(3100)) != "") {
                    element.SetAttribute(StringDecoder.DecodeString(169271), Misc.FormatDateTime(signedTime));
                }
            }

            if (debugGridEnabled) {
                SignatureView view = MainView as SignatureView;
                if (view != null) {
                    element.SetAttribute(StringDecoder.DecodeString(100377), view.ViewId.ToString());
                    int startX = view.StartX;
                    int startY = view.StartY;
                    // Each start coordinate is shifted by 300 before it is written, so StartX 20
                    // becomes "320".
                    element.SetAttribute(StringDecoder.DecodeString(100420), (startX + 300).ToString());
                    element.SetAttribute(StringDecoder.DecodeString(100439), (startY + 300).ToString());
                }
            }

            return element;
        }

        /// <summary>
        /// Non-empty text is decoded into strokes with a boolean attribute that defaults to false.
        /// Empty text instead adds top padding of 50 to the prefix when this panel sits after the
        /// parent's first two children.
        /// </summary>
        public override void SetValue(string value) {
            if (!String.IsNullOrEmpty(value)) {
                ((SignatureView) MainView).LoadFromBase64(value, GetBoolAttribute(StringDecoder.DecodeString(169300), false));
            }
            else if (PrefixView != null) {
                if (parent.Children.IndexOf(this) > 1) {
                    PrefixView.SetPadding(PrefixView.PaddingLeft, 50, PrefixView.PaddingRight, PrefixView.PaddingBottom);
                }
            }
        }

        public override void SetValue(XmlElement value) {
            string text = value.GetAttribute(StringDecoder.DecodeString(3100));
            SetValue(text);
            // An absent time attribute leaves the current signedTime unchanged.
            string time = value.GetAttribute(StringDecoder.DecodeString(169271));
            if (!String.IsNullOrEmpty(time)) {
                signedTime = Misc.ParseDate(time);
            }
        }

        public override void LayoutItem(int y, int width) {
            // When the element has this attribute, the prefix goes at the margin and the main view
            // at x 0 directly below it. Otherwise the shared captioned layout is used.
            bool hasPosition = xmlElement.GetAttribute(StringDecoder.DecodeString(63837)) != "";
            if (hasPosition) {
                int top = y;
                if (PrefixView != null) {
                    ViewHelpers.SetPosition(PrefixView, App.Layout.Margin, y);
                    // The main view starts one margin below the prefix's bottom edge.
                    top = PrefixView.Bottom + App.Layout.Margin;
                }

                ViewHelpers.SetPosition(MainView, 0, top);
            }
            else {
                arrangeCaptionedWidget(y, PrefixView, MainView, width, true, false, true);
            }
        }

        /// <summary>
        /// The layout is signature, version, pen width, scaled width and height and stroke count,
        /// then for each stroke its point count and scaled X,Y pairs. For example, scale 1 with one
        /// two-point stroke writes the header, 1, 2, then four coordinates. Every item in strokes
        /// must be an IntPoint[], or the foreach cast throws.
        /// </summary>
        public static string EncodeSeries(int width, int height, int penWidth, ArrayList strokes, int scale) {
            using (MemoryStream stream = new MemoryStream()) {
                BinaryWriter writer = new BinaryWriter(stream);
                writer.Write(SignatureView.FileSignature);
                writer.Write(FormatVersion);
                writer.Write(penWidth);
                writer.Write(width * scale);
                writer.Write(height * scale);
                writer.Write(strokes.Count);
                foreach (IntPoint[] stroke in strokes) {
                    writer.Write(stroke.Length);
                    foreach (IntPoint point in stroke) {
                        writer.Write(point.X * scale);
                        writer.Write(point.Y * scale);
                    }
                }

                return Convert.ToBase64String(stream.ToArray());
            }
        }

        string EncodeStrokes() {
            SignatureView view = (SignatureView) MainView;
            // Width and height come from the view's content size, not from the field width given
            // to the constructor.
            Dimensions size = view.GetContentSize();
            int width = size.Width;
            int height = size.Height;
            ArrayList strokes = view.Strokes;
            return EncodeSeries(width, height, view.PenWidth, strokes, FormatVersion);
        }

        public void ReleaseModel() {
            SignatureView view = MainView as SignatureView;
            if (view != null) {
                // The view is disposed but MainView still refers to it.
                view.Dispose();
            }
        }

        public void RedrawModel() {
            SignatureView view = MainView as SignatureView;
            if (view != null) {
                // The layout is refreshed first, so the invalidated redraw uses the updated
                // layout.
                view.RefreshLayout();
                view.Invalidate();
            }
        }
    }
}
