using System;
using System.Globalization;
using System.Xml;
using App.Configuration;
using Xunit;
using static Tests.XmlText;

namespace Tests.Configuration
{
    public class XmlHelperAttributeTests
    {
        [Fact]
        public void TypedGettersReadTheirAttribute()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            var e = Element("<n count='12' price='2.5' ratio='0.25' label='Total' id='0f8fad5b-d9cb-469f-a165-70867728950e'/>");

            Assert.Equal(12, XmlHelper.GetIntAttribute(e, "count", -1));
            Assert.Equal(2.5m, XmlHelper.GetDecimalAttribute(e, "price", -1m));
            Assert.Equal(0.25f, XmlHelper.GetFloatAttribute(e, "ratio", -1f));
            Assert.Equal("Total", XmlHelper.ReadAttribute(e, "label"));
            Assert.Equal(new Guid("0f8fad5b-d9cb-469f-a165-70867728950e"), XmlHelper.GetGuidAttribute(e, "id"));
        }

        [Fact]
        public void MissingEmptyOrUnparsableAttributesGiveTheDefault()
        {
            var e = Element("<n count='many' price='' label=''/>");

            Assert.Equal(7, XmlHelper.GetIntAttribute(e, "count", 7));
            Assert.Equal(7, XmlHelper.GetIntAttribute(null, "count", 7));
            Assert.Equal(1.5m, XmlHelper.GetDecimalAttribute(e, "price", 1.5m));
            Assert.Equal(3f, XmlHelper.GetFloatAttribute(e, "ratio", 3f));
            Assert.Equal("none", XmlHelper.ReadAttribute(e, "label", "none"));
            Assert.Null(XmlHelper.ReadAttribute(e, "absent"));
            Assert.Equal(Guid.Empty, XmlHelper.GetGuidAttribute(e, "id"));
        }

        [Fact]
        public void FloatAndGuidGettersThrowOnBadText()
        {
            var e = Element("<n ratio='half' id='not-a-guid'/>");

            Assert.Throws<FormatException>(() => XmlHelper.GetFloatAttribute(e, "ratio", 0f));
            Assert.Throws<FormatException>(() => XmlHelper.GetGuidAttribute(e, "id"));
        }

        [Theory]
        [InlineData("Yes", false, true)]
        [InlineData("N", true, false)]
        [InlineData("true", false, false)]
        public void BoolGetterKnowsOnlyYesYTAndNoN(string text, bool def, bool expected)
        {
            var e = Element("<n flag='" + text + "'/>");

            Assert.Equal(expected, XmlHelper.GetBoolAttribute(e, "flag", def));
        }

        [Theory]
        [InlineData("<n label_de='Summe' label='Total'/>", "Summe")]
        [InlineData("<n label='Total'/>", "Total")]
        [InlineData("<n/>", "-")]
        public void PrefixedGetterFallsBackFromSuffixedToPlainToDefault(string xml, string expected)
        {
            Assert.Equal(expected, XmlHelper.GetAttributeText(Element(xml), "label", "-", "_de"));
        }

        [Fact]
        public void SelectTextGivesTheNodeTextOrEmpty()
        {
            var e = Element("<n><name>Pump</name></n>");

            Assert.Equal("Pump", XmlHelper.GetNodeText(e, "name"));
            Assert.Equal("", XmlHelper.GetNodeText((XmlNode)e, "size"));
        }

        [Theory]
        [InlineData("Item_1", true)]
        [InlineData("1Item", false)]
        public void IsValidXmlNameRejectsWhatXmlRejects(string name, bool expected)
        {
            Assert.Equal(expected, XmlHelper.IsValidXmlName(name));
        }

        [Fact]
        public void ChildValueTableListsEachChildOnceAndDefaultsPersonBaseRef()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<cfg><site/><site/><unit/></cfg>");

            var table = XmlHelper.GetChildValueTable(doc, "ref0");

            Assert.True(table.ContainsKey("site"));
            Assert.True(table.ContainsKey("unit"));
            Assert.Equal("ref0", table["personBaseRef"]);
            Assert.Equal(3, table.Count);
        }

        [Fact]
        public void ChildValueTableHoldsEachChildsText()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<cfg><site>North</site><personBaseRef>ref7</personBaseRef></cfg>");

            var table = XmlHelper.GetChildValueTable(doc, "ref0");

            Assert.Equal("North", table["site"]);
            Assert.Equal("ref7", table["personBaseRef"]);
        }
    }
}
