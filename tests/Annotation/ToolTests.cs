using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Annotation;
using nornedex.Android.UI;
using Xunit;

namespace Tests.Annotation
{
    public class ToolTests
    {
        /// <summary>The nugget settings the view and its tools read, with distances shown when asked.</summary>
        static XmlElement Settings(bool showDistances)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(showDistances ? "<Scribble DwLoc座標=\"true\" />" : "<Scribble />");
            return document.DocumentElement;
        }

        static XmlElement Saved()
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml("<Scribble />");
            return document.DocumentElement;
        }

        /// <summary>The photo view with the tool attached as the scribble screen does, and the dialogs it shows.</summary>
        static TouchableImageView WithTool(IMapTool tool, XmlElement settings, List<string> dialogs)
        {
            TouchableImageView view = Screen.FittedPhoto();
            view.SetGenericDialogLauncher(dialogs.Add, settings, null);
            tool.AttachToView(view, false, settings);
            view.AddExtender(tool);
            return view;
        }

        [Fact]
        public void One_distance_is_measured_from_the_centre_tap_to_the_end_tap()
        {
            List<string> dialogs = new List<string>();
            SingleMeasureTool tool = new SingleMeasureTool();
            TouchableImageView view = WithTool(tool, Settings(true), dialogs);
            view.MetresPerPixel = 0.5;

            Screen.Tap(view, 300, 300);
            Screen.Tap(view, 200, 200);
            Screen.Tap(view, 350, 400);

            // (400, 400) to (700, 800) on the photo: 500 pixels of 0.5 m.
            Assert.Contains("250", Assert.Single(dialogs));
            Assert.False(tool.HasPendingMeasure());
            XmlDocument answer = new XmlDocument();
            answer.LoadXml("<message>250 m</message>");
            view.SetPopupResultForOptionExtender(answer);
            Assert.True(tool.HasPendingMeasure());
            XmlElement saved = Saved();
            tool.WriteXml(saved, 1);
            Assert.Equal("<Option Class=\"circle_center\"><circle_center Left=\"700\" Top=\"800\"><radius_msg>250 m</radius_msg></circle_center></Option>", saved.InnerXml);
        }

        [Fact]
        public void Distances_are_measured_from_the_start_point_to_each_corner()
        {
            List<string> dialogs = new List<string>();
            MultiMeasureTool tool = new MultiMeasureTool();
            TouchableImageView view = WithTool(tool, Settings(true), dialogs);
            view.MetresPerPixel = 1;

            Screen.Tap(view, 300, 300);
            Screen.Tap(view, 100, 100);
            Screen.Tap(view, 100, 150);
            Screen.Tap(view, 130, 140);

            // From (200, 200): (200, 300) is 100 away and (260, 280) 100 away.
            Assert.Equal(2, dialogs.Count);
            Assert.All(dialogs, d => Assert.Contains("100", d));
            XmlElement saved = Saved();
            tool.WriteXml(saved, 1);
            XmlNodeList corners = saved.SelectNodes("Option[@Class='mark_corner']/mark_startpoint");
            Assert.Equal(2, corners.Count);
            Assert.Equal("260", ((XmlElement)corners[1]).GetAttribute("Left"));
        }

        [Fact]
        public void Pen_strokes_are_written_to_xml_and_read_back()
        {
            DrawingOverlay pen = new DrawingOverlay();
            TouchableImageView view = WithTool(pen, Settings(false), new List<string>());

            Screen.Stroke(view, (100, 100), (150, 120), (200, 160));
            XmlElement saved = Saved();
            pen.WriteXml(saved, 1);

            XmlElement stroke = (XmlElement)saved.SelectSingleNode("Option[@Class='Signatures']/Stroke");
            Assert.Equal("5", stroke.GetAttribute("paintWidth"));
            Assert.Equal(3, stroke.SelectNodes("Point").Count);
            Assert.Equal("320", ((XmlElement)stroke.LastChild).GetAttribute("Top"));

            DrawingOverlay reloaded = new DrawingOverlay();
            WithTool(reloaded, Settings(false), new List<string>());
            reloaded.ReadXml((XmlElement)saved.FirstChild);
            XmlElement again = Saved();
            reloaded.WriteXml(again, 1);
            Assert.Equal(saved.InnerXml, again.InnerXml);
        }

        [Fact]
        public void A_measure_ignores_further_taps_until_undo_drops_its_end_point()
        {
            List<string> dialogs = new List<string>();
            SingleMeasureTool tool = new SingleMeasureTool();
            TouchableImageView view = WithTool(tool, Settings(true), dialogs);
            view.MetresPerPixel = 1;
            Screen.Tap(view, 300, 300);
            Screen.Tap(view, 100, 100);
            Screen.Tap(view, 100, 150);

            Screen.Tap(view, 100, 200);
            Assert.Single(dialogs);
            Assert.False(tool.HandleNudge(3));
            Screen.Tap(view, 130, 140);

            Assert.Equal(2, dialogs.Count);
            Assert.Contains("100", dialogs[1]);
        }

        [Fact]
        public void Undo_drops_the_corners_last_first_and_then_the_start_point()
        {
            List<string> dialogs = new List<string>();
            MultiMeasureTool tool = new MultiMeasureTool();
            TouchableImageView view = WithTool(tool, Settings(false), dialogs);
            Screen.Tap(view, 300, 300);
            Screen.Tap(view, 100, 100);
            Screen.Tap(view, 100, 150);
            Screen.Tap(view, 130, 140);

            tool.HandleNudge(3);
            XmlElement left = Saved();
            tool.WriteXml(left, 1);
            Assert.Equal("300", ((XmlElement)Assert.Single(left.SelectNodes("Option/mark_startpoint").Cast<XmlNode>())).GetAttribute("Top"));
            tool.HandleNudge(3);
            Assert.False(tool.HasPendingMeasure());
            tool.HandleNudge(3);
            // The next tap is a new start point, and the one after it a corner from there.
            Screen.Tap(view, 100, 300);
            Screen.Tap(view, 110, 300);
            XmlElement saved = Saved();
            tool.WriteXml(saved, 1);
            XmlElement corner = (XmlElement)Assert.Single(saved.SelectNodes("Option/mark_startpoint").Cast<XmlNode>());
            Assert.Equal("220", corner.GetAttribute("Left"));
            Assert.Empty(dialogs);
        }

        [Fact]
        public void Undo_drops_the_latest_pen_stroke()
        {
            DrawingOverlay pen = new DrawingOverlay();
            TouchableImageView view = WithTool(pen, Settings(false), new List<string>());
            Screen.Stroke(view, (100, 100), (150, 120));
            Screen.Stroke(view, (300, 300), (350, 320), (400, 330));

            pen.HandleNudge(3);

            XmlElement saved = Saved();
            pen.WriteXml(saved, 1);
            XmlElement stroke = (XmlElement)Assert.Single(saved.SelectNodes("Option/Stroke").Cast<XmlNode>());
            Assert.Equal("200", ((XmlElement)stroke.FirstChild).GetAttribute("Left"));
        }

        [Fact]
        public void Xml_attributes_are_read_with_their_defaults_and_lenient_forms()
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml("<e f=\"1,5\" b=\"ON\" n=\"yes\" c=\"#80FF0000\" d=\"red\" />");
            XmlElement e = document.DocumentElement;

            Assert.Equal(1.5f, ShapeXml.GetFloatAttribute(e, "f", "0"));
            Assert.Equal(7, ShapeXml.GetIntAttribute(e, "missing", "7"));
            Assert.True(ShapeXml.GetBoolAttribute(e, "b", "false"));
            Assert.False(ShapeXml.GetBoolAttribute(e, "n", "true"));
            Assert.Equal(unchecked((int)0x80FF0000), ShapeXml.GetColorAttributeOrDefault(e, "c", "black").ToArgb());
            Assert.Equal(unchecked((int)0xFFFF0000), ShapeXml.GetColorAttributeOrDefault(e, "d", "black").ToArgb());
            Assert.Equal(unchecked((int)0xFF000000), ShapeXml.GetColorAttributeOrDefault(null, "c", "black").ToArgb());
            Assert.Equal(System.Guid.Empty, ShapeXml.GetGuidAttribute(e, "missing"));
        }
    }
}
