using System;
using System.Collections.Generic;
using System.Xml;
using Storage;
using Xunit;
using static Tests.XmlText;

namespace Tests.Storage
{
    public class ParserTests
    {
        [Fact]
        public void SourceIsReadFromTheElementAndItsHeader()
        {
            var source = new ParsedSource(Element("<s c37406584f758dee59a95ba824138ca76='ab-12' ccc81feee8ab535c8e53198e3f4af5d4b='20'>"
                + "<cd92e098f959ed066969eb516e33b1591 c8d59c0bacf21c1a0231c0352ee2370ea='-7' ca1c0ca8com25f5cbeebaab20eb05af0f='2'/></s>"));
            Assert.Equal("-7", source.Path);
            Assert.Equal("2", source.Query);
            Assert.Equal("ab-12", source.Value);
            Assert.Equal(20, source.Limit);

            var bare = new ParsedSource(Element("<s ccc81feee8ab535c8e53198e3f4af5d4b='many'/>"));
            Assert.Null(bare.Path);
            Assert.Null(bare.Value);
            Assert.Equal(-1, bare.Limit);
        }

        [Fact]
        public void KindIsReadCaseSensitively()
        {
            Assert.Equal(CacheMode.Shared, KindParser.ParseKind(Element("<s c3cb1ca3c268c3bc3732f6236b1db711d='xhtml'/>")));
            Assert.Equal(CacheMode.Exclusive, KindParser.ParseKind(Element("<s c3cb1ca3c268c3bc3732f6236b1db711d='xsvg'/>")));
            Assert.Equal(CacheMode.Default, KindParser.ParseKind(Element("<s c3cb1ca3c268c3bc3732f6236b1db711d='XHTML'/>")));
            Assert.Equal(CacheMode.Default, KindParser.ParseKind(Element("<s/>")));
        }

        [Fact]
        public void PageVersionIsAddedUnderTheRoot()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<page/>");
            var process = Guid.NewGuid();

            var xml = CacheItem.BuildPageXml(4, doc, 17, process, "3");

            var result = new XmlDocument();
            result.LoadXml(xml);
            var ns = new XmlNamespaceManager(result.NameTable);
            ns.AddNamespace("p", "prysys");
            var version = (XmlElement)result.SelectSingleNode("/page/viveprj/p:viveprjvers", ns);
            Assert.Equal("3", version.InnerText);
            Assert.Equal("17", version.GetAttribute("vertranid"));
            Assert.Equal(process.ToString(), version.GetAttribute("procid"));
            Assert.True(DateTime.Now - DateTime.Parse(version.GetAttribute("verdate")) < TimeSpan.FromMinutes(1));
        }

        [Fact]
        public void StoredVersionIsTheVersionElementsText()
        {
            var record = new CacheItem(1) { Document = new XmlDocument() };
            record.Document.LoadXml("<page><viveprjvers>5</viveprjvers></page>");

            Assert.Equal(5, record.StoredVersion);
        }

        [Fact]
        public void StylePairsFillTheValues()
        {
            var values = new Dictionary<string, string> { { "fill", "red" } };
            StyleParser.AddStyles(values, "fill:url(a:b);;stroke:blue;bold;:x;stroke:green");

            Assert.Equal("url(a", values["fill"]);
            Assert.Equal("green", values["stroke"]);
            Assert.Equal("", values["bold"]);
            Assert.Equal(3, values.Count);
        }
    }
}
