using Android.Widget;
using Android.Util;
using Android.Content;
using Android.Views;
using Android.Graphics;

namespace App
{
	public class Layout
	{
		public static float LineSpacingMultiplier = 1.5F;

		/// <summary>
		/// Looked up by HostView.IsSeparator, which treats any character in this array as a
		/// separator.
		/// </summary>
		public static char[] SeparatorChars = new char[] { ' ', ':', ';', '-', '\r', '\\', '/', ')', '(' };

		/// <summary>
		/// HostView.SetMeasuredSize adds this to the measured text width or height when that
		/// dimension is passed as -1.
		/// </summary>
		public static int DefaultPadding = 32;
		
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
		/// Holds nine entries, the same count as SecondaryTexts and as the LayoutLevel values.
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

		public static MenuItem2 Theme = MenuItem2.View;

		/// <summary>
		/// Level0 to Level8 take the values 0 to 8, one for each entry in PrimaryTexts and
		/// SecondaryTexts.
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
