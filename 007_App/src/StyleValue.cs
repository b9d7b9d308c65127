namespace App
{
    /// <summary>
    /// A font as the views are styled with it: its name, size and style.
    /// </summary>
    public class StyleValue
    {
        public string FontName;
        public float FontSize;
        public StyleUnit FontStyle;

        public StyleValue(string fontName, float fontSize, StyleUnit fontStyle)
        {
            FontName = fontName;
            FontSize = fontSize;
            FontStyle = fontStyle;
        }
    }
}
