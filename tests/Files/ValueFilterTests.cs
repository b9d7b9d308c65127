using System.Xml;
using App.Files;
using Xunit;

namespace Tests.Files
{
    public class ValueFilterTests
    {
        [Fact]
        public void ExclusiveFilterPassesOnlyListedIds()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<Filter include='exclusive'><TileMapping id='3'/><TileMapping id='7'/></Filter>");
            var filter = ValueFilter.FromXml(null, doc.DocumentElement);

            Assert.True(filter.Matches(7));
            Assert.False(filter.Matches(5));
        }
    }
}
