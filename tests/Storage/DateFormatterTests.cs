using Storage;
using Xunit;

namespace Tests.Storage
{
    public class DateFormatterTests
    {
        [Fact]
        public void A_time_span_shows_whole_hours_past_a_day_and_nothing_when_missing()
        {
            Assert.Equal("25:00", DateFormatter.Format(1500));
            Assert.Equal(global::App.NumberText.FormatNumber(1500), DateFormatter.Format(1500));
            Assert.Equal("08:05", DateFormatter.Format(485));
            Assert.Equal("", DateFormatter.Format(-1));
        }
    }
}
