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
    }
}
