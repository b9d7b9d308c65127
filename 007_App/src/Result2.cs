/*
 * Holds an outcome as a ScoringStage kind, defaulting to Stage5, plus an optional value that is
 * kept out of XML serialisation; the exception constructor stores the exception details under
 * Stage7.
 */
using System;
using System.Xml;
using nornedex.General.Utilities;

namespace App
{
	public class Result2
	{
		[System.Xml.Serialization.XmlIgnoreAttribute]
		public object Value;
		public ScoringStage Kind = ScoringStage.Stage5;

		public Result2()
		{
		}

		public Result2(Exception exception)
		{
			Kind = ScoringStage.Stage7;
			Value = Misc.GetExceptionDetails(exception);
		}

		public bool IsFaulted
		{
			get
			{
				// True for every kind except Stage1, 3, 4, 6 and 7, so a default-constructed
				// result counts as faulted.
				return Kind != ScoringStage.Stage1 && Kind != ScoringStage.Stage7 && Kind != ScoringStage.Stage3 && Kind != ScoringStage.Stage4 && Kind != ScoringStage.Stage6;
			}
		}

		public override string ToString()
		{
			string s = Kind.ToString();
			if (Value != null)
			{
				s = s + @" : " + Value.ToString();
			}
			return s;
		}
	}
}
