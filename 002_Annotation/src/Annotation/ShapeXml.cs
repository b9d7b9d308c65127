/*
 * Static helpers for shape XML: points are written and read as Left/Top attributes, and typed
 * attribute readers fall back to a default string when the element is null or the attribute is
 * missing or empty. Two further helpers build HTML text and show it through the view's
 * GeneralDialog, one for the scaled distance between two points and one listing a ball position
 * and a set of markers.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;
using Android.Graphics;
using nornedex.Android.UI;

namespace Annotation {
	public class ShapeXml
	{
		public static System.Xml.XmlElement AppendPointElement(System.Xml.XmlElement parent, string name, FloatPoint position, int increment)
    {
        System.Xml.XmlElement element = parent.OwnerDocument.CreateElement(name);
        // Coordinates are stored multiplied by increment and formatted with the current culture;
        // ReadPoint divides by the same increment, so X 1.5 with increment 100 is written as "150"
        // and read back as 1.5.
        element.SetAttribute("Left", (position.X * increment).ToString());
        element.SetAttribute("Top", (position.Y * increment).ToString());
        parent.AppendChild(element);
        return element;
    }

    public static FloatPoint ReadPoint(XmlElement element, int increment)
    {
        // The stored values are divided by increment to restore the position.
        return new FloatPoint(GetFloatAttribute(element, "Left", "0") / increment, GetFloatAttribute(element, "Top", "0") / increment);
    }
    
    /// <summary>
    /// Shows the straight-line distance times ms; ms of 0 or less shows an empty title. From (0,0)
    /// to (3,4) with ms 2 the text is 10.000.
    /// </summary>
    public static void ShowDistance(FloatPoint ball, FloatPoint goal, double ms, TouchableImageView iv)
    {
        string s = "";
        if (ms > 0)
        {
            decimal distance = (decimal)(Math.Sqrt((ball.X - goal.X) * (ball.X - goal.X) + (ball.Y - goal.Y) * (ball.Y - goal.Y)) * ms);
            s = distance.ToString("#,##0.000");
        }
        string title = string.Format("<p align=center><font size=+2>{0}</font></p>", s);
        iv.GeneralDialog(title);
    }
    
    public static void ShowMarkers(Collection<Marker> kps, TouchableImageView iv, FloatPoint ball)
    {
        string msg = string.Format("<p><font size=+1><b>Ball: {0}/{1}</b></font></p>", ball.X, ball.Y);
        // A null collection gives a dialog with only the ball line.
        if (kps != null)
        {
            foreach (Marker k in kps)
            {
                msg += string.Format("<p><b>Keypoint {0} ({1})</b></p><p>{2}/{3}</p>", 
                                                k?.Order ?? -1, k?.GroupId ?? Guid.Empty, k.Position.X, k.Position.Y);
            }
        }
        msg += "</table>";
        iv.GeneralDialog(msg);
    }    

		public static int GetIntAttribute(System.Xml.XmlElement element, string name, string defaultVal)
    {
        string s = null;
        if (element != null)
            s = element.GetAttribute(name, "");

        if (string.IsNullOrEmpty(s))
            s = defaultVal;
            
        // The default goes through int.Parse too, so a non-numeric value or default throws
        // FormatException.
        return int.Parse(s);
    }

    public static float GetFloatAttribute(System.Xml.XmlElement element, string name, string defaultVal)
    {
        string s = null;
        if (element != null)
            s = element.GetAttribute(name, "");

        if (string.IsNullOrEmpty(s))
            s = defaultVal;
            
        // Commas become dots before the invariant parse, so "1,5" and "1.5" both read as 1.5.
        return float.Parse(s.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
    }

    public static Guid GetGuidAttribute(System.Xml.XmlElement element, string name)
    {
        if (element != null)
        {
            string s = element.GetAttribute(name);
            if (!string.IsNullOrEmpty(s))
                return new Guid(s);
        }
        return Guid.Empty;            
    }

    public static Color GetColorAttribute(System.Xml.XmlElement element, string name, int defaultVal)
    {
        int clr = defaultVal;
        if (element != null)
            clr = GetIntAttribute(element, name, defaultVal.ToString());
            
        // The integer is taken as a packed colour value; with a null element defaultVal is used
        // directly without parsing.
        return new Color(clr);
    }

    public static Color GetColorAttributeOrDefault(System.Xml.XmlElement element, string name, string defaultVal)
    {
        string s = null;
        if (element != null)
            s = element.GetAttribute(name, "");

        if (string.IsNullOrEmpty(s))
            s = defaultVal;

        return ParseColor(s);
    }

    public static Color ParseColor(string s)
    {
        // Strings starting with "#" go through System.Drawing's ColorConverter and the components
        // are copied into an Android Color; all others go to Android's Color.ParseColor.
        if (s.StartsWith("#"))
        {
            var cc = (System.Drawing.Color)(new System.Drawing.ColorConverter().ConvertFromString(s));
            return new Color(cc.R, cc.G, cc.B, cc.A);
        }
        else
        {
            string[] arrInput1 = System.Text.RegularExpressions.Regex.Split(s, "^#");
            if (arrInput1.Length == 2)
                return Color.ParseColor(arrInput1[1]);
            else
                return Color.ParseColor(s);
        }
    }

    public static bool GetBoolAttribute(System.Xml.XmlElement element, string name, string defaultVal)
    {
        string s = null;
        if (element != null)
            s = element.GetAttribute(name, "");

        if (string.IsNullOrEmpty(s))
            s = defaultVal;

        string s1 = s.ToLower();
        // Only "true" or "on", in any letter case, count as true; any other value, including "1",
        // is false.
        if (s1 == "true" || s1 == "on")
            return true;
        else
            return false;
    }
	}
}
