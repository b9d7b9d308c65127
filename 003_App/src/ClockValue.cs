/*
 * Holds a time as separate minute and second counts, which are parsed from text and written back
 * as text built from resource strings. ShiftNode is the entry point for XML: it loads the target's
 * value, removes the previous minutes and seconds, adds the new ones through Shift, and writes the
 * text, both parts and the total back as attributes. A value of -1 marks a part that is absent.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml.XPath;

namespace App
{
	/// <summary>
	/// A clock value held as minutes and seconds.
	/// </summary>
	public class ClockValue: PercentageCalculatorBase
	{
		int minutes;

		int seconds;

		public ClockValue()
		{
			minutes = 0;
			seconds = 0;
		}

		public override Collection<string> GetOptions()
		{
			return null;
		}

		public override void SetInputText(string val)
		{
			if (val != null && val != "")
			{
				// The time is the text before the first occurrence of one marker, and a second
				// marker inside it splits minutes from seconds. Both markers must be present or
				// Substring throws.
				string timepart = val.Substring(0, val.IndexOf(ResourceStrings.ReadString(378)));
				minutes = Convert.ToInt32(timepart.Substring(0, timepart.IndexOf(ResourceStrings.ReadString(381))));
				seconds = Convert.ToInt32(timepart.Substring(timepart.IndexOf(ResourceStrings.ReadString(381)) + 1));
			}
		}

		/// <summary>
		/// Removes the old pair first, then adds the new pair, and skips each step when its minutes
		/// are -1. Seconds never carry into minutes: from 10 min 30 s, Shift(5, 3, 20, 10) gives 12
		/// min 40 s.
		/// </summary>
		public void Shift(int newminutes, int oldminutes, int newseconds, int oldseconds)
		{
			if (oldminutes != -1)
			{
				minutes -= oldminutes;
				seconds -= oldseconds;
			}

			if (newminutes != -1)
			{
				minutes += newminutes;
				seconds += newseconds;
			}
		}

		/// <summary>
		/// Moves the clock value of the target node from the previous
		/// minutes and seconds to the new ones and writes the results back.
		/// </summary>
		public static void ShiftNode(XPathNavigator target, XPathNavigator previous, string newminutes, string newseconds)
		{
			ClockValue clock = new ClockValue();
			clock.SetInputText(target.GetAttribute(ResourceStrings.ReadString(384), ""));

			int oldminuteval = clock.ParseInput(previous.GetAttribute(ResourceStrings.ReadString(391), ""));
			int newminuteval = clock.ParseInput(newminutes);
			int newsecondval = clock.ParseInput(newseconds);
			int oldsecondval = clock.ParseInput(previous.GetAttribute(ResourceStrings.ReadString(402), ""));
			clock.Shift(newminuteval, oldminuteval, newsecondval, oldsecondval);

			// Each MoveToAttribute is followed by MoveToParent, so the navigator is back on the
			// element before the next attribute is selected.
			target.MoveToAttribute(ResourceStrings.ReadString(384), "");
			target.SetValue(clock.GetInputText());
			target.MoveToParent();

			target.MoveToAttribute(ResourceStrings.ReadString(391), "");
			target.SetValue(clock.Minutes.ToString());
			target.MoveToParent();

			target.MoveToAttribute(ResourceStrings.ReadString(402), "");
			target.SetValue(clock.Seconds.ToString());
			target.MoveToParent();

			target.MoveToAttribute(ResourceStrings.ReadString(419), "");
			target.SetValue(clock.TotalSeconds.ToString());
			target.MoveToParent();
		}

		public override string GetInputText()
		{
			// Zero seconds yields empty text even when minutes are set.
			if (seconds != 0)
			{
				return minutes.ToString() + ResourceStrings.ReadString(381) + seconds.ToString() + ResourceStrings.ReadString(434) + TotalSeconds.ToString() + ResourceStrings.ReadString(439);
			}

			return "";
		}

		public int Minutes
		{
			get
			{
				return minutes;
			}
		}

		public int Seconds
		{
			get
			{
				return seconds;
			}
		}

		public int TotalSeconds
		{
			get
			{
				if (seconds != 0)
				{
					return ComputePercentage(minutes, seconds);
				}

				return 0;
			}
		}

		public override bool IsEnabled()
		{
			return false;
		}
	}
}
