using System;
using System.Collections;
using Storage;
using Xunit;

namespace Tests.Storage
{
    public class IndexedEntryTests
    {
        private static IndexedEntryCollection Entries()
        {
            var list = new IndexedEntryCollection();
            list.Add(new IndexedEntry(10, "Alpha"));
            list.Add(new IndexedEntry(20, "École"));
            list.Add(new IndexedEntry(30, "Gamma"));
            return list;
        }

        [Fact]
        public void EntriesAreFoundByIndexTextNameAndId()
        {
            var list = Entries();

            Assert.Equal(1, IndexedEntry.FindIndex(list, "20"));
            Assert.Equal(2, IndexedEntry.FindIndexIgnoreCase(list, "gamma"));
            Assert.Equal(1, IndexedEntry.IndexOfNameInvariant(list, "ecole"));
            Assert.Equal(0, IndexedEntry.FindIndexById(list, 10));
            Assert.Equal(30, IndexedEntry.GetIndexByName(list, "GAMMA"));
        }

        [Fact]
        public void IndexMatchWinsOverAnEarlierNameMatch()
        {
            var list = new IndexedEntryCollection();
            list.Add(new IndexedEntry(7, "12"));
            list.Add(new IndexedEntry(12, "Other"));
            list.Add(new IndexedEntry(13, "other"));

            Assert.Equal(1, IndexedEntry.FindIndexIgnoreCase(list, "12"));
            Assert.Equal(1, IndexedEntry.FindIndexIgnoreCase(list, "OTHER"));
            Assert.Equal(-1, IndexedEntry.FindIndex(list, "Other"));
            Assert.Equal(-1, IndexedEntry.FindIndex(list, "99"));
        }

        [Fact]
        public void MixedListsMatchEachKindByItsOwnKey()
        {
            var id = Guid.NewGuid();
            var list = new ArrayList { new IndexedEntry(4, "Four"), new GuidEntry(id, "Site") };

            Assert.Equal(1, GuidEntry.IndexOfId(list, id));
            Assert.Equal(-1, GuidEntry.IndexOfId(list, Guid.NewGuid()));
            Assert.Equal(1, IndexedEntry.IndexOfNameIgnoreCase(list, "site"));
            Assert.Equal(-1, IndexedEntry.GetIndexByName(list, "Site"));
            Assert.Equal(-1, IndexedEntry.FindIndexById(list, 5));
        }

        [Fact]
        public void EntriesSortByName()
        {
            var list = new ArrayList { new IndexedEntry(1, "b"), new IndexedEntry(2, "a"), new IndexedEntry(3, "c") };
            list.Sort();

            Assert.Equal(new[] { 2, 1, 3 }, new[] { ((IndexedEntry)list[0]).Index, ((IndexedEntry)list[1]).Index, ((IndexedEntry)list[2]).Index });
        }
    }
}
