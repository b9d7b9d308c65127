using System;
using System.Collections.Generic;
using App;
using Xunit;

namespace Tests.Calculations
{
    public class ValueHolderTests
    {
        [Fact]
        public void IntegerValueShiftSwapsAnEntryInTheTotal()
        {
            var total = new IntegerValue();
            total.SetInputText("10");

            ItemParser.ApplyRange(total, false, true, 5, 3);

            Assert.Equal(12, ItemParser.GetIntValue(total));
            Assert.Equal("12", total.GetInputText());
        }

        [Theory]
        [InlineData(-1, 3, 7)]
        [InlineData(4, -1, 14)]
        public void ShiftSkipsAMissingSide(int newNumber, int oldNumber, int expected)
        {
            var total = new IntegerValue();
            total.SetInputText("10");

            total.Shift(newNumber, oldNumber);

            Assert.Equal(expected, total.GetNumber());
        }

        [Fact]
        public void DecimalValueShiftSwapsAnEntryInTheAmount()
        {
            var amount = new DecimalValue(2);

            amount.Shift(2.5m, -1m);
            amount.Shift(1.25m, 2.5m);

            Assert.Equal(1.25m, ItemParser.GetDecimalValue(amount, null));
        }

        [Fact]
        public void ConvertedIntegerValueReadsAndWritesClockText()
        {
            var minutes = new ConvertedIntegerValue();
            minutes.SetInputText("01:30");

            ItemParser.ApplyRange(minutes, true, false, 45, -1);

            Assert.Equal(135, ItemParser.GetIntValue(minutes));
            Assert.Equal("02:15", minutes.GetInputText());
        }

        [Theory]
        [InlineData(true, false, true, 10)]
        [InlineData(false, true, true, 10)]
        [InlineData(false, false, false, 10)]
        public void ApplyRangeLeavesConvertedValuesLaterAndPlainValuesFirstOrUnallowed(bool converted, bool isInitial, bool allowShift, int expected)
        {
            IntegerValue item = converted ? new ConvertedIntegerValue() : new IntegerValue();
            item.SetInputText("10");

            ItemParser.ApplyRange(item, isInitial, allowShift, 5, -1);

            Assert.Equal(expected, item.GetNumber());
        }

        [Fact]
        public void PercentageValueCalculateReadsItsItemFromTheDocument()
        {
            var asked = new List<string>();
            IntSubItemGetter getter = (doc, name, sub, row, column) =>
            {
                asked.Add(name + "/" + (sub ?? "-") + "/" + row + "/" + column);
                return 75;
            };
            var item = new PercentageValue(null, getter, "#score", 1, 2);

            ItemParser.ApplyRange(item, false, true, 0, 0);

            Assert.Equal(new[] { "score/-/1/2" }, asked);
            Assert.Equal(75, ItemParser.GetIntValue(item));
            Assert.Equal(new[] { "score" }, item.GetOptions());
        }

        [Fact]
        public void PercentageValueInModeTwoRoundTripsAsClockText()
        {
            var item = new PercentageValue(null, (doc, name, sub, row, column) => -1, "#time", 0, 0);

            ItemParser.SetItemValue(item, "01:15", null, 2);

            Assert.Equal(75, item.GetValue());
            Assert.Equal("01:15", ItemParser.GetItemValue(item, null, 2));
        }

        [Fact]
        public void PercentageValueKeepsTheGettersNoValue()
        {
            var item = new PercentageValue(null, (doc, name, sub, row, column) => -1, "#score", 0, 0);
            item.SetInputText("40");

            item.Calculate();

            Assert.Null(item.GetInputText());
        }

        [Fact]
        public void CalculatePercentageRoundsHalfUpAndRefusesAZeroTotal()
        {
            Assert.Equal(13, PercentageCalculatorBase.CalculatePercentage(1, 8));
            Assert.Throws<DivideByZeroException>(() => PercentageCalculatorBase.CalculatePercentage(1, 0));
        }

        [Theory]
        [InlineData(600, 690, 90)]
        [InlineData(1380, 60, 120)]
        [InlineData(-1, 60, -1)]
        [InlineData(600, -1, -1)]
        public void MinuteDifferenceCountsAcrossMidnightAndNeedsBothTimes(int start, int end, int expected)
        {
            var times = new Dictionary<string, int> { { "from", start }, { "to", end } };
            var read = new List<string>();
            var item = new MinuteDifferenceValue(null, (doc, name, row, column) => { read.Add(name); return times[name]; }, "from", "to", 0, 0);
            item.SetInputText("5");

            ItemParser.ApplyRange(item, false, true, 0, 0);

            Assert.Equal(expected, ItemParser.GetIntValue(item));
            Assert.Equal(start == -1 ? new[] { "from" } : new[] { "from", "to" }, read);
        }

        [Fact]
        public void ScoreAdjustTakesTheWeightBackWhenAScoreIsCleared()
        {
            var score = new ScoreSetting();

            score.Adjust(4, -1, 3);
            score.Adjust(5, 4, 3);
            score.Adjust(-1, 5, 3);

            // Points and maximum are both back at zero, which shows as empty text.
            Assert.Equal("", score.GetInputText());
        }

        [Fact]
        public void ClockValueShiftMovesMinutesAndSecondsTogether()
        {
            var clock = new ClockValue();

            clock.Shift(5, -1, 30, -1);
            clock.Shift(7, 5, 10, 30);
            clock.Shift(-1, -1, 20, 0);

            Assert.Equal(7, clock.Minutes);
            Assert.Equal(10, clock.Seconds);
        }
    }
}
