/*
 * Reads a start time and an end time for one row and column through the supplied getter. It stores
 * the minutes between them, or -1 when either time is missing.
 */
using System;
using System.Collections.ObjectModel;

namespace App
{
	/// <summary>
	/// The minutes between a start and an end time read from the document,
	/// counted across midnight when the end lies before the start.
	/// </summary>
	public class MinuteDifferenceValue: NamedSettingBase
	{
		string startname;
		string endname;
		IntGetter getter;
		int row;
		int column;
		IResultDocument document;
		int minutes = -1;

		public MinuteDifferenceValue(IResultDocument doc, IntGetter valuegetter, string start, string end, int inrow, int incolumn)
		{
			document = doc;
			getter = valuegetter;
			startname = start;
			endname = end;
			row = inrow;
			column = incolumn;
		}

		public override Collection<string> GetOptions()
		{
			// Names set on the base class take precedence; otherwise a new two-item list is built
			// on each call.
			if (names != null)
			{
				return names;
			}

			Collection<string> options = new Collection<string>();
			options.Add(startname);
			options.Add(endname);
			return options;
		}

		public override void SetInputText(string val)
		{
			if (val != null && val != "")
			{
				minutes = Convert.ToInt32(val);
			}
		}

		public void Calculate()
		{
			int starttime = GetTime(startname);
			bool calculated = false;
			if (starttime != -1)
			{
				int endtime = GetTime(endname);
				if (endtime != -1)
				{
					// Times are minutes of the day, so an end before the start wraps: start 1380
					// and end 60 give 1440 - 1380 + 60 = 120. Equal times give 0.
					if (endtime < starttime)
					{
						minutes = 1440 - starttime + endtime;
					}
					else
					{
						minutes = endtime - starttime;
					}

					calculated = true;
				}
			}

			if (!calculated)
			{
				// A result of -1 from either getter call sets minutes to -1, replacing any earlier
				// value.
				minutes = -1;
			}
		}

		int GetTime(string name)
		{
			return ReadValue(name);
		}

		int ReadValue(string name)
		{
			return getter.Invoke(document, name, row, column);
		}

		public int GetMinutes()
		{
			return minutes;
		}

		public override string GetInputText()
		{
			if (minutes != -1)
			{
				return minutes.ToString();
			}

			return null;
		}

		public override bool IsEnabled()
		{
			return false;
		}
	}
}
