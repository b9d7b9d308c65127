using System;
using System.Collections;
using Storage;
using Xunit;

namespace Tests.Storage
{
    public class IndexedEntryTests
    {
        private static EntryList Entries()
        {
            var list = new EntryList();
            list.Add(new ConfigEntry(10, "Alpha"));
            list.Add(new ConfigEntry(20, "École"));
            list.Add(new ConfigEntry(30, "Gamma"));
            return list;
        }

        [Fact]
        public void EntriesAreFoundByIndexTextNameAndId()
        {
            var list = Entries();

            Assert.Equal(1, ConfigEntry.FindIndex(list, "20"));
            Assert.Equal(2, ConfigEntry.FindIndexIgnoreCase(list, "gamma"));
            Assert.Equal(0, ConfigEntry.FindIndexById(list, 10));
        }

        [Fact]
        public void IndexMatchWinsOverAnEarlierNameMatch()
        {
            var list = new EntryList();
            list.Add(new ConfigEntry(7, "12"));
            list.Add(new ConfigEntry(12, "Other"));
            list.Add(new ConfigEntry(13, "other"));

            Assert.Equal(1, ConfigEntry.FindIndexIgnoreCase(list, "12"));
            Assert.Equal(1, ConfigEntry.FindIndexIgnoreCase(list, "OTHER"));
            Assert.Equal(-1, ConfigEntry.FindIndex(list, "Other"));
            Assert.Equal(-1, ConfigEntry.FindIndex(list, "99"));
        }

        [Fact]
        public void MixedListsMatchEachKindByItsOwnKey()
        {
            var id = Guid.NewGuid();
            var list = new ArrayList { new ConfigEntry(4, "Four"), new ChildEntry(id, "Site") };

            Assert.Equal(1, ChildEntry.IndexOfId(list, id));
            Assert.Equal(-1, ChildEntry.IndexOfId(list, Guid.NewGuid()));
            Assert.Equal(1, ConfigEntry.IndexOfNameIgnoreCase(list, "site"));
            Assert.Equal(-1, ConfigEntry.FindIndexById(list, 5));
        }

        [Fact]
        public void EntriesSortByName()
        {
            var list = new ArrayList { new ConfigEntry(1, "b"), new ConfigEntry(2, "a"), new ConfigEntry(3, "c") };
            list.Sort();

            Assert.Equal(new[] { 2, 1, 3 }, new[] { ((ConfigEntry)list[0]).Id, ((ConfigEntry)list[1]).Id, ((ConfigEntry)list[2]).Id });
        }
    }
}
