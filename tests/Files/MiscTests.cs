using System;
using System.Globalization;
using nornedex.General.Utilities;
using Xunit;

namespace Tests.Files
{
    public class MiscTests
    {
        [Fact]
        public void DivideAndRoundRoundsHalvesUp()
        {
            Assert.Equal(4, Misc.DivideAndRound(7, 2));
            Assert.Throws<DivideByZeroException>(() => Misc.DivideAndRound(7, 0));
        }

        [Theory]
        [InlineData(2024, 12, 31, "12/31/24")]
        [InlineData(2024, 1, 5, "1/5/2024")]
        public void ToShortDateCompactDropsTheCenturyOfATenCharacterDate(int year, int month, int day, string expected)
        {
            CultureInfo.CurrentCulture = new CultureInfo("en-US");

            Assert.Equal(expected, Misc.ToShortDateCompact(new DateTime(year, month, day)));
        }

        [Theory]
        [InlineData("a--b--c", "--", "a|b|c")]
        [InlineData("a,,b,", ",", "a||b")]
        [InlineData("ab", "abc", "ab")]
        [InlineData("aaa", "aa", "|a")]
        public void SplitStringCutsAtEachSeparator(string text, string separator, string expected)
        {
            Assert.Equal(expected.Split('|'), Misc.SplitString(text, separator));
        }

        [Fact]
        public void SplitLinesSplitsOnNewLines()
        {
            Assert.Equal(new[] { "one", "two" }, Misc.SplitLines("one\ntwo"));
        }

        [Fact]
        public void BytesToMegabytesDividesTwiceBy1024()
        {
            Assert.Equal(1.5, Misc.BytesToMegabytes(1572864));
        }
    }
}
