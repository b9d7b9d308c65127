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

        [Fact]
        public void ApplyRangeShiftsAConvertedValueOnTheInitialPassOnlyAndAPlainValueOnALaterAllowedPassOnly()
        {
            var converted = new ConvertedIntegerValue();
            converted.SetInputText("10");
            var plain = new IntegerValue();
            plain.SetInputText("10");

            ItemParser.ApplyRange(converted, false, true, 1, -1);
            ItemParser.ApplyRange(converted, true, false, 5, -1);
            ItemParser.ApplyRange(plain, true, true, 1, -1);
            ItemParser.ApplyRange(plain, false, false, 2, -1);
            ItemParser.ApplyRange(plain, false, true, 5, -1);

            Assert.Equal(15, converted.GetNumber());
            Assert.Equal(15, plain.GetNumber());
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
