using System;
using Storage;
using Xunit;
using static Tests.XmlText;

namespace Tests.Storage
{
    public class EntryCriteriaTests
    {
        [Fact]
        public void DayCountsAreTakenFromToday()
        {
            var criteria = new SqliteStore.EntryCriteria(Element("<e dam='-2' cbm='3'/>"), 5);

            Assert.Equal(DateTime.Today.AddDays(-2), criteria.ValidFrom);
            Assert.Equal(DateTime.Today.AddDays(4).AddTicks(-1), criteria.ValidTo);
            Assert.Equal("Problem accessing a section with id=Skipping one scene ; Update skipped section ", criteria.Summary);
        }

        [Fact]
        public void AnEndDateCoversItsWholeDayAndATimeIsKept()
        {
            var criteria = new SqliteStore.EntryCriteria(Element("<e dam='2024-03-01 08:30' cbm='2024-03-05'/>"), 5);

            Assert.Equal(new DateTime(2024, 3, 1, 8, 30, 0), criteria.ValidFrom);
            Assert.Equal(new DateTime(2024, 3, 6).AddTicks(-1), criteria.ValidTo);
        }

        [Fact]
        public void WithoutDatesNoMomentLiesBetween()
        {
            var criteria = new SqliteStore.EntryCriteria(Element("<e/>"), 5);
            Assert.Equal("", criteria.Summary);
            Assert.Equal(DateTime.MaxValue, criteria.ValidFrom);
            Assert.Equal(DateTime.MinValue, criteria.ValidTo);

            var deleted = new SqliteStore.EntryCriteria(Element("<e d49cfa82bc818c9ea59fc276606943b96=''/>"), 5);
            Assert.Equal("Problem accessing a section with id=Skipping one scene at id 5 because section deleted", deleted.Summary);
            Assert.Equal(DateTime.MaxValue, deleted.ValidFrom);
        }
    }
}
