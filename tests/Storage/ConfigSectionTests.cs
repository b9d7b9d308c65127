using System.Collections;
using System.Linq;
using Storage;
using Xunit;

namespace Tests.Storage
{
    public class ConfigSectionTests
    {
        [Fact]
        public void MissingEmptyOrUnreadableValuesGiveTheDefault()
        {
            var section = new ItemRecord2("depot");
            Assert.Equal(5, section.GetInt("count", 5));

            section.Properties = new Hashtable { { "a", "12a" }, { "b", "99999999999" }, { "c", "" } };
            Assert.Equal(5, section.GetInt("a", 5));
            Assert.Equal(5, section.GetInt("b", 5));
            Assert.Equal("x", section.ReadAttribute("c", "x"));
            Assert.Equal("x", section.ReadAttribute("d", "x"));
        }

        [Fact]
        public void SettingsTextSplitsIntoLines()
        {
            Assert.Equal(new[] { "a=1", "b=2" }, ConfigXmlBuilder.SplitToCollection("a=1\r\n\r\nb=2\r\n", "\r", "", '\n', true).Cast<string>());
            Assert.Equal(new[] { "a=1", "", "b=2", "" }, ConfigXmlBuilder.SplitToCollection("a=1\r\n\r\nb=2\r\n", "\r", "", '\n', false).Cast<string>());
            Assert.Empty(ConfigXmlBuilder.SplitToCollection(null, "\r", "", '\n', true).Cast<string>());
        }
    }
}
