using MSXML2;
using Xunit;

namespace ProviderBase.Tests
{
    public class XmlDomTests
    {
        [Fact]
        public void SelectionGivesNullOnNoMatchElementsAndAttributes()
        {
            DOMDocument doc = new DOMDocumentClass();
            Assert.True(doc.loadXML("<executeXml><executeData><zoneName>a.test</zoneName><debugLevel logging=\"3\"/></executeData></executeXml>"));
            IXMLDOMNode executeData = doc.documentElement.selectSingleNode("/executeXml/executeData");

            Assert.Null(executeData.selectSingleNode("adminEmail"));
            Assert.Equal("3", executeData.selectSingleNode("debugLevel/@logging").text);
            var zone = (IXMLDOMElement)executeData.selectSingleNode("zoneName");
            Assert.Equal("a.test", zone.text);

            IXMLDOMElement status = executeData.ownerDocument.createElement("operationStatus");
            status.text = "ok";
            executeData.appendChild(status);
            Assert.Equal("ok", doc.selectSingleNode("executeXml/executeData/operationStatus").text);
        }

        [Fact]
        public void LoadXmlReturnsFalseOnBadXmlAndLeavesTheDocumentEmpty()
        {
            DOMDocument doc = new DOMDocumentClass();
            Assert.True(doc.loadXML("<properties><property name=\"x\"/></properties>"));
            Assert.False(doc.loadXML("<properties><property>"));
            Assert.Null(doc.documentElement);
            Assert.Equal(0, doc.selectNodes("properties/property").length);
        }
    }
}
