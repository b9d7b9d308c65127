using System;
using App.Files;
using Xunit;
using static Tests.XmlText;

namespace Tests.Files
{
    public class IdFilterTests
    {
        [Fact]
        public void ExclusiveFilterPassesOnlyListedIds()
        {
            var filter = IdFilter.FromElement(null, Element("<Filter include='exclusive'><TileMapping id='3'/><TileMapping id='7'/></Filter>"));

            Assert.True(filter.Matches(7));
            Assert.False(filter.Matches(5));
        }

        [Fact]
        public void OtherIncludeValuesBlockListedIdsBehindAnAnchoredExpression()
        {
            var filter = IdFilter.FromElement(null, Element("<Filter include='all'><TileMapping id='3'/><TileMapping id='3'/></Filter>"));

            Assert.False(filter.Matches(3));
            Assert.True(filter.Matches(4));
            Assert.Equal("^(?:3)", filter.Serialize());
        }

        [Fact]
        public void FilterWithoutIdsHoldsMinusOne()
        {
            var filter = new IdFilter(Element("<Filter include='exclusive'><TileMapping/></Filter>"));

            Assert.Equal("(?:-1)", filter.Serialize());
            Assert.True(filter.Matches(-1));
        }

        [Fact]
        public void NonNumericIdThrows()
        {
            Assert.Throws<FormatException>(() => new IdFilter(Element("<Filter include='exclusive'><TileMapping id='x'/></Filter>")));
        }

        [Fact]
        public void WithoutIncludeTheEmptyTileIdIsTheOnlyIdPassed()
        {
            var filter = IdFilter.FromElement(Element("<Cfg><EmptyTileId>4</EmptyTileId></Cfg>"), Element("<Filter/>"));

            Assert.True(filter.Matches(4));
            Assert.False(filter.Matches(3));
            Assert.Null(IdFilter.FromElement(Element("<Cfg/>"), null));
        }

        [Theory]
        [InlineData("<Cfg><EmptyTileId><Attribute/>4</EmptyTileId></Cfg>")]
        [InlineData("<Cfg><EmptyTileId>four</EmptyTileId></Cfg>")]
        public void ReadIntValueGivesMinusOneForAnAttributeChildOrText(string xml)
        {
            Assert.Equal(-1, IdFilter.ReadIntValue(Element(xml), "EmptyTileId"));
        }
    }
}
