using System;

using nornedex.General.Forms;

namespace App
{

    /// <summary>
    /// Width limit given either as a fixed count or as a percentage of a size passed to Check
    /// later.
    /// </summary>
    public class ProgressLimit : LimitBase
    {

        private bool mIsProportion;
        private int mMaxChars1;
        private int mThreshold;
        public bool Exceeded;

        public ProgressLimit(string nEleType, string nMaxChars, string nThreshold)
        {
            mThreshold = -1;
            mEleType = nEleType;

            // support proportions, by checking if MaxChars has % at the end.
            // If so convert it to an integer and store it in MaxChars1.
            if (!string.IsNullOrEmpty(nMaxChars))
            {
                // A lone "%" is too short to count as a percentage and goes to the fixed path,
                // where it fails to parse.
                if (nMaxChars.Length > 1)
                {
                    if (nMaxChars[nMaxChars.Length - 1] == '%')
                    {
                        mIsProportion = true;
                        // "80%" stores 80; text that is not a number before the % makes Convert
                        // throw.
                        mMaxChars1 = System.Convert.ToInt32(nMaxChars.Substring(0, nMaxChars.Length - 1));
                        // A null threshold is not equal to "" and reaches Convert, which gives 0
                        // for null; an empty threshold keeps the -1 default.
                        if (nThreshold != "")
                        {
                            mThreshold = System.Convert.ToInt32(nThreshold);
                        }
                        return;
                    }
                }
            }
            int lMaxChars;
            // On a failed parse lMaxChars is 0 and that 0 is converted.
            int.TryParse(nMaxChars, out lMaxChars);
            this.Width = ConfiguredApplication.Instance.ConvertId(lMaxChars);
        }

        public bool IsPercent
        {
            get
            {
                return mIsProportion;
            }
        }

        public bool Check(int eleMaxCharsX)
        {
            // Integer division truncates: 80% of 123 gives 9840 / 100 = 98.
            int lFontMargin = mMaxChars1 * eleMaxCharsX / 100;
            // When the threshold is above the computed width, Exceeded is set and Width stays
            // unchanged; Exceeded is never reset to false here.
            if (mThreshold > lFontMargin)
            {
                Exceeded = true;
                return Exceeded;
            }
            Width = lFontMargin;
            return false;
        }
    }
}
