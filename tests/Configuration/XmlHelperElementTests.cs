using System.Xml;
using App.Configuration;
using Xunit;

namespace Tests.Configuration
{
    public class XmlHelperElementTests
    {
        static XmlDocument Doc(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc;
        }

        [Fact]
        public void AddElementOverloadsAppendAChild()
        {
            var doc = Doc("<r/>");
            var root = doc.DocumentElement;

            XmlHelper.AppendElement(doc, root, "count", 5);
            XmlHelper.AppendElement(doc, root, "empty");
            XmlHelper.AppendElement(doc, root, "n", "", "urn:x");
            XmlHelper.AppendElementWithAttribute(doc, root, "item", "id", "7");

            Assert.Equal("<count>5</count><empty /><n xmlns=\"urn:x\"></n><item id=\"7\" />", root.InnerXml);
        }

        [Fact]
        public void GetOrCreateElementFindsTheChildOrAppendsIt()
        {
            var doc = Doc("<r xmlns:p='urn:p'><p:set/></r>");
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("p", "urn:p");
            var root = doc.DocumentElement;

            var found = XmlHelper.GetOrCreateElement(doc, root, "set", "urn:p", "p", ns);
            var made = XmlHelper.GetOrCreateElement(doc, root, "other", "", null, ns);

            Assert.Same(root.FirstChild, found);
            Assert.Same(root.LastChild, made);
            Assert.Equal(2, root.ChildNodes.Count);
        }

        [Fact]
        public void CloneElementCopiesFromAnotherDocumentToEitherEnd()
        {
            var target = Doc("<r><mid/></r>").DocumentElement;
            var source = Doc("<s a='1'><c>x</c></s>").DocumentElement;

            XmlHelper.CloneElement(target, source);
            XmlHelper.AppendElementCopy(null, target, source);

            Assert.Equal("<s a=\"1\"><c>x</c></s><mid /><s a=\"1\"><c>x</c></s>", target.InnerXml);
        }

        [Fact]
        public void CloneElementAppendCopiesAttributesOnly()
        {
            var target = Doc("<r/>").DocumentElement;
            var source = Doc("<s a='1'><c>x</c></s>").DocumentElement;

            XmlHelper.CloneElementAppend(target, source);

            Assert.Equal("<s a=\"1\" />", target.InnerXml);
        }

        [Fact]
        public void ImportAndAppendElementCopiesChildrenOnlyWhenDeep()
        {
            var target = Doc("<r/>").DocumentElement;
            var source = Doc("<s a='1'><c/></s>").DocumentElement;

            XmlHelper.ImportAndAppendElement(target, source, true);
            XmlHelper.ImportAndAppendElement(target, source, false);

            Assert.Equal("<s a=\"1\"><c /></s><s a=\"1\" />", target.InnerXml);
        }

        [Theory]
        [InlineData("<r><a/><s old='y'/><b/></r>", "<a /><s new=\"1\">z</s><b />")]
        [InlineData("<r><a/></r>", "<a /><s new=\"1\">z</s>")]
        public void ReplaceElementKeepsThePositionOrAppends(string xml, string expected)
        {
            var target = Doc(xml).DocumentElement;

            XmlHelper.ReplaceElement(target, Doc("<s new='1'>z</s>").DocumentElement);

            Assert.Equal(expected, target.InnerXml);
        }

        [Fact]
        public void RemoveMatchingElementsDropsEveryMatch()
        {
            var root = Doc("<r><x/><y><x/></y><x/></r>").DocumentElement;

            XmlHelper.RemoveMatchingElements(root, ".//x");

            Assert.Equal("<y></y>", root.InnerXml);
        }

        [Fact]
        public void SplitDocumentSharesChildrenOutUnderCopiesOfTheRoot()
        {
            var doc = Doc("<r v='2'><a/><b/><c/><d/><e/><f/><g/></r>");

            var parts = XmlHelper.SplitDocument(doc, 3);

            Assert.Equal(3, parts.Count);
            Assert.Equal("<r v=\"2\"><a /><b /><c /></r>", parts[0].OuterXml);
            Assert.Equal("<r v=\"2\"><g /></r>", parts[2].OuterXml);
        }

        [Fact]
        public void SetAttributeWithBackupKeepsTheOldValueOnlyWhenThereWasOne()
        {
            var e = Doc("<n status='open'/>").DocumentElement;

            XmlHelper.SetAttributeWithBackup(e, "status", "closed");
            XmlHelper.SetAttributeWithBackup(e, "owner", "ann");

            Assert.Equal("closed", e.GetAttribute("status"));
            Assert.Equal("ann", e.GetAttribute("owner"));
            Assert.Equal(3, e.Attributes.Count);
            Assert.StartsWith("status_WAS_", e.Attributes[1].Name);
            Assert.Equal("open", e.Attributes[1].Value);
        }

        [Fact]
        public void ToXmlElementDetachesFromTheSource()
        {
            var doc = Doc("<r><s a='1'/></r>");

            var copy = XmlHelper.ToXmlElement(doc.DocumentElement.FirstChild.CreateNavigator());
            copy.SetAttribute("a", "2");

            Assert.Equal("s", copy.Name);
            Assert.Equal("1", ((XmlElement)doc.DocumentElement.FirstChild).GetAttribute("a"));
            Assert.Null(XmlHelper.ToXmlElement(null));
        }
    }
}
