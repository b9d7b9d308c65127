/*
 * Keeps a running points total and a maximum, which Adjust updates per scored item, and renders
 * both with a percentage. SetInputText reloads both numbers from previously rendered text.
 */
using System;
using System.Collections.ObjectModel;

namespace App
{
	public class ScoreSetting : PercentageCalculatorBase
	{
		private int points;
		private int maxPoints;
		public ScoreSetting()
			: base()
		{
			this.points = 0;
			this.maxPoints = 0;
		}
		public override Collection<string> GetOptions()
		{
			return null;
		}
		public override void SetInputText(string text)
		{
			if (text != null)
			{
				if (text != "")
				{
					// The text must contain both resource markers. The part before the first
					// marker is split at the second into points and maximum; a missing marker
					// makes Substring throw.
					string text2 = text.Substring(0, text.IndexOf(ResourceStrings.ReadString(378)));
					this.points = Convert.ToInt32(text2.Substring(0, text2.IndexOf(ResourceStrings.ReadString(381))));
					this.maxPoints = Convert.ToInt32(text2.Substring(text2.IndexOf(ResourceStrings.ReadString(381)) + 1));
				}
			}
		}
		/// <summary>
		/// -1 means "no score". Going from none to a score adds 2×weight to the maximum, and the
		/// reverse removes it. With weight 3, old -1 and new 4, the maximum rises by 6 and points
		/// by 4.
		/// </summary>
		public void Adjust(int newScore, int oldScore, int weight)
		{
			if (oldScore != -1)
			{
				this.points -= oldScore;
				if (newScore == -1)
				{
					this.maxPoints -= 2 * weight;
				}
			}
			else
			{
				this.maxPoints += 2 * weight;
			}
			if (newScore != -1)
			{
				this.points += newScore;
			}
		}
		public override string GetInputText()
		{
			// Returns an empty string while maxPoints is zero, so ComputePercentage never receives
			// a zero maximum.
			if (this.maxPoints != 0)
			{
				return this.points.ToString() + ResourceStrings.ReadString(381) + this.maxPoints.ToString() + ResourceStrings.ReadString(434) + ComputePercentage(this.points, this.maxPoints).ToString() + ResourceStrings.ReadString(439);
			}
			return "";
		}
		public override bool IsEnabled()
		{
			return false;
		}
	}
}
