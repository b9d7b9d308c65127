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

        /// <summary>The tool's state buttons after its icon, as a user taps them: done, clear, undo.</summary>
        static void TapDone(TouchableImageView view) => Screen.Tap(view, 96, 32);

        static void TapClear(TouchableImageView view) => Screen.Tap(view, 162, 32);

        static void TapUndo(TouchableImageView view) => Screen.Tap(view, 228, 32);

        [Fact]
        public void One_distance_is_measured_from_the_centre_tap_to_the_end_tap_and_undo_frees_the_end()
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

            // Further taps are ignored until undo drops the end point.
            Screen.Tap(view, 100, 200);
            Assert.Single(dialogs);
            TapUndo(view);
            Screen.Tap(view, 350, 200);
            Assert.Equal(2, dialogs.Count);
            Assert.Contains("150", dialogs[1]);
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
        public void A_reloaded_stroke_or_measure_is_saved_as_it_was_read()
        {
            foreach ((IMapTool tool, string xml) in new (IMapTool, string)[]
            {
                // A stroke kept at twice the scale, then each measure with its answer.
                (new DrawingOverlay(), "<Option Class=\"Signatures\"><Stroke paintColor=\"-16777216\" paintWidth=\"5\" paintOriginalScale=\"2\"><Point Left=\"200\" Top=\"320\" /><Point Left=\"300\" Top=\"340\" /></Stroke></Option>"),
                (new SingleMeasureTool(), "<Option Class=\"circle_center\"><circle_center Left=\"700\" Top=\"800\"><radius_msg>250 m</radius_msg></circle_center></Option>"),
                (new MultiMeasureTool(), "<Option Class=\"mark_corner\"><mark_startpoint Left=\"10\" Top=\"20\"><od_msg>12 m</od_msg></mark_startpoint></Option>"),
            })
            {
                WithTool(tool, Settings(true), new List<string>());
                XmlElement stored = Saved();
                stored.InnerXml = xml;
                tool.ReadXml((XmlElement)stored.FirstChild);

                XmlElement saved = Saved();
                tool.WriteXml(saved, 1);
                Assert.Equal(xml, saved.InnerXml);
            }
        }

        [Fact]
        public void Clear_drops_the_answers_of_the_measures_it_clears()
        {
            foreach (IMapTool tool in new IMapTool[] { new SingleMeasureTool(), new MultiMeasureTool() })
            {
                TouchableImageView view = WithTool(tool, Settings(true), new List<string>());
                view.MetresPerPixel = 1;
                // The hint, the start (or centre), then a corner (or end) point.
                Screen.Tap(view, 300, 300);
                Screen.Tap(view, 100, 100);
                Screen.Tap(view, 100, 150);
                XmlDocument answer = new XmlDocument();
                answer.LoadXml("<message>50 m</message>");
                view.SetPopupResultForOptionExtender(answer);

                TapClear(view);
                Screen.Tap(view, 300, 300);
                Screen.Tap(view, 100, 100);
                Screen.Tap(view, 100, 150);

                Assert.False(tool.HasPendingMeasure());
                XmlElement saved = Saved();
                tool.WriteXml(saved, 1);
                Assert.DoesNotContain("50 m", saved.InnerXml);
            }
        }

        [Fact]
        public void Undo_drops_the_corners_last_first_then_the_start_point_clear_drops_all_and_done_leaves_the_tool()
        {
            List<string> dialogs = new List<string>();
            MultiMeasureTool tool = new MultiMeasureTool();
            TouchableImageView view = WithTool(tool, Settings(false), dialogs);
            Screen.Tap(view, 300, 300);
            Screen.Tap(view, 100, 100);
            Screen.Tap(view, 100, 150);
            Screen.Tap(view, 130, 140);

            TapUndo(view);
            Assert.Equal(new[] { "300" }, Corners(tool).Select(c => c.GetAttribute("Top")));
            TapUndo(view);
            Assert.False(tool.HasPendingMeasure());
            TapUndo(view);
            // The next tap is a new start point, and the one after it a corner from there.
            Screen.Tap(view, 100, 300);
            Screen.Tap(view, 110, 300);
            Assert.Equal(new[] { "220" }, Corners(tool).Select(c => c.GetAttribute("Left")));
            Assert.Empty(dialogs);

            TapClear(view);
            Assert.Empty(Corners(tool));
            TapDone(view);
            Assert.True(view.InScribbleMode);
            // The taps that would show the hint, set a start and add a corner now reach the view, not the tool.
            Screen.Tap(view, 300, 300);
            Screen.Tap(view, 100, 100);
            Screen.Tap(view, 100, 150);
            Assert.Empty(Corners(tool));
        }

        static XmlElement[] Corners(MultiMeasureTool tool)
        {
            XmlElement saved = Saved();
            tool.WriteXml(saved, 1);
            return saved.SelectNodes("Option/mark_startpoint").Cast<XmlElement>().ToArray();
        }

        [Fact]
        public void A_colour_button_recolours_the_latest_pen_stroke()
        {
            DrawingOverlay pen = new DrawingOverlay();
            TouchableImageView view = WithTool(pen, Settings(false), new List<string>());
            Screen.Stroke(view, (100, 100), (150, 120));

            // Black, green, red down the view's right edge, under the expander.
            Screen.Tap(view, 968, 230);

            XmlElement saved = Saved();
            pen.WriteXml(saved, 1);
            XmlElement stroke = (XmlElement)Assert.Single(saved.SelectNodes("Option/Stroke").Cast<XmlNode>());
            Assert.Equal(Android.Graphics.Color.Red.ToArgb().ToString(), stroke.GetAttribute("paintColor"));
        }

        [Fact]
        public void Undo_drops_the_latest_pen_stroke()
        {
            DrawingOverlay pen = new DrawingOverlay();
            TouchableImageView view = WithTool(pen, Settings(false), new List<string>());
            Screen.Stroke(view, (100, 100), (150, 120));
            Screen.Stroke(view, (300, 300), (350, 320), (400, 330));

            TapUndo(view);

            XmlElement saved = Saved();
            pen.WriteXml(saved, 1);
            XmlElement stroke = (XmlElement)Assert.Single(saved.SelectNodes("Option/Stroke").Cast<XmlNode>());
            Assert.Equal("200", ((XmlElement)stroke.FirstChild).GetAttribute("Left"));
        }

    }
}
