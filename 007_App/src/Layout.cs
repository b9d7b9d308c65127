/*
 * Holds shared layout settings as public static, non-readonly fields: pixel gaps and sizes, a line
 * spacing multiplier, separator characters, two nine-entry text tables, a theme and a nine-value
 * level enum. Any code can change these fields, and every reader then sees the new value, as
 * HostView does when it reads DefaultPadding and SeparatorChars. The text tables are decoded once,
 * when the type's static fields are initialized, before any code reads them.
 */
using Android.Widget;
using Android.Util;
using Android.Content;
using Android.Views;
using Android.Graphics;

namespace App
{
	public class Layout
	{
		/// <summary>
		/// A float multiplier, kept apart from the integer pixel settings below.
		/// </summary>
		public static float LineSpacingMultiplier = 1.5F;

		/// <summary>
		/// Checked with Array.IndexOf by HostView.IsSeparator, so the order of entries does not
		/// matter.
		/// </summary>
		public static char[] SeparatorChars = new char[] { ' ', ':', ';', '-', '\r', '\\', '/', ')', '(' };

		/// <summary>
		/// Added to a measured width or height in HostView.SetMeasuredSize only when that side is
		/// passed as -1.
		/// </summary>
		public static int DefaultPadding = 32;
		
		/// <summary>
		/// With MidLabelWidth and MinLabelWidth, these make three label widths in falling order:
		/// 200, 170, 160.
		/// </summary>
		public static int MaxLabelWidth = 200;
		
		public static int MidLabelWidth = 170;
		
		public static int MinLabelWidth = 160;
		
		public static int SmallGap = 10;
		
		public static int SmallInset = 10;
		
		public static int IconGap = 25;
		
		public static int TinyGap = 8;

		public static int LargeGap = 35;

		public static int LargeMargin = 40;

		public static int HairlineGap = 4;

		public static int MediumGap = 20;

		public static int BorderWidth = 2;

		public static int StrokeWidth = 2;

		public static int GapSize = 10;

		public static int HalfGap = 15;

		public static int DividerWidth = 2;

		public static int TextInset = 15;

		/// <summary>
		/// The metrics the fields lay out with, in unscaled pixels: the space kept at the sides of a
		/// row, between rows, items, columns and buttons, and the default sizes of the views.
		/// </summary>
		public static int Margin = 10;

		public static int Spacing = 5;

		public static int SmallSpacing = 4;

		public static int RowSpacing = 5;

		public static int ItemSpacing = 5;

		public static int ColumnSpacing = 10;

		public static int ButtonSpacing = 5;

		public static int HorizontalSpacing = 5;

		public static int VerticalSpacing = 5;

		public static int RelativeMargin = 10;

		public static int BottomMargin = 20;

		public static int Indent = 10;

		public static int ButtonTopOffset = 5;

		public static int ImageTextGap = 10;

		public static int TextPadding = 8;

		public static int ControlPaddingRight = 8;

		public static int ControlPaddingBottom = 8;

		public static int ComboBoxExtraWidth = 40;

		public static int ScrollBarWidth = 10;

		/// <summary>
		/// Row, header and footer heights in pixels; HeaderHeight and FooterHeight are equal.
		/// </summary>
		public static int RowHeight = 48;

		public static int HeaderHeight = 60;

		public static int FooterHeight = 60;

		/// <summary>
		/// LabelWidth matches MinLabelWidth and LinkLabelWidth, all 160.
		/// </summary>
		public static int LabelWidth = 160;

		public static int LabelHeight = 30;

		public static int LinkLabelWidth = 160;

		public static int LinkLabelHeight = 30;

		/// <summary>
		/// Field, default, input field, result and item sizes are all 200 by 40.
		/// </summary>
		public static int FieldWidth = 200;

		public static int FieldHeight = 40;

		public static int DefaultWidth = 200;

		public static int DefaultHeight = 40;

		public static int InputFieldWidth = 200;

		public static int InputFieldHeight = 40;

		public static int ResultWidth = 200;

		public static int ResultHeight = 40;

		public static int PanelWidth = 300;

		public static int PanelHeight = 200;

		public static int ItemWidth = 200;

		public static int ItemHeight = 40;

		public static int ColumnWidth = 100;

		public static int OptionWidth = 40;

		public static int OptionHeight = 40;

		public static int OptionGap = 5;

		public static int CheckBoxWidth = 40;

		public static int CheckBoxHeight = 40;

		/// <summary>
		/// Multiplies the row heights of the grids; 1 keeps them as measured.
		/// </summary>
		public static float ScaleFactor = 1f;

		/// <summary>
		/// Nine entries, the same count as LayoutLevel, so a LayoutLevel cast to int (0 to 8)
		/// indexes within this array.
		/// </summary>
		public static string[] PrimaryTexts = new string[9] { 
			StringDecoder.DecodeString(159900), 
			StringDecoder.DecodeString(117808), 
			StringDecoder.DecodeString(117829), 
			StringDecoder.DecodeString(159927), 
			StringDecoder.DecodeString(107904), 
			StringDecoder.DecodeString(159950), 
			StringDecoder.DecodeString(159957), 
			StringDecoder.DecodeString(122238), 
			StringDecoder.DecodeString(149551)
		};

		/// <summary>
		/// Also nine entries, so the same LayoutLevel index works here as in PrimaryTexts.
		/// </summary>
		public static string[] SecondaryTexts = new string[9] { 
			StringDecoder.DecodeString(159978), 
			StringDecoder.DecodeString(159995), 
			StringDecoder.DecodeString(128323), 
			StringDecoder.DecodeString(138010), 
			StringDecoder.DecodeString(96537), 
			StringDecoder.DecodeString(121961), 
			StringDecoder.DecodeString(114750), 
			StringDecoder.DecodeString(160006), 
			StringDecoder.DecodeString(105560)
		};

		/// <summary>
		/// A mutable static shared by every reader; it starts as MenuItem2.View.
		/// </summary>
		public static MenuItem2 Theme = MenuItem2.View;

		/// <summary>
		/// The members keep their default values, 0 through 8.
		/// </summary>
		public enum LayoutLevel
		{
			Level0,
			Level1,
			Level2,
			Level3,
			Level4,
			Level5,
			Level6,
			Level7,
			Level8
		}
	}
}
