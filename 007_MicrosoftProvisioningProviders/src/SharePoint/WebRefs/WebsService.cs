/*
 * Client for the site's Webs service, with four read-only calls. Three take no arguments and
 * return the reply's XmlNode, while WebUrlFromPageUrl sends one page URL and returns a string. All
 * of them go through Invoke with the wrapped literal binding the attributes describe.
 */
namespace Microsoft.Provisioning.Providers.SharePoint.WebRefs {
    using System.Web.Services.Protocols;
    using System.Web.Services.Description;

    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="WebsSoap", Namespace=Admin.NS)]
    public class Webs : System.Web.Services.Protocols.SoapHttpClientProtocol {
        /// <summary>
        /// A const so the attributes below may use it.
        /// </summary>
        private const string NS = Admin.NS;

        public Webs(string target) {
            // The endpoint is the target with the Webs path appended as is.
            this.Url = target + "/_vti_bin/Webs.asmx";
            PrepareSoap.Prepare(this);
        }

        [SoapDocumentMethod(NS + "GetWebCollection", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public System.Xml.XmlNode GetWebCollection() {
            // An empty argument array, matching the empty parameter list; the return value sits at
            // results[0].
            object[] results = this.Invoke("GetWebCollection", new object[0]);
            return ((System.Xml.XmlNode)(results[0]));
        }

        [SoapDocumentMethod(NS + "GetAllSubWebCollection", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public System.Xml.XmlNode GetAllSubWebCollection() {
            object[] results = this.Invoke("GetAllSubWebCollection", new object[0]);
            return ((System.Xml.XmlNode)(results[0]));
        }

        [SoapDocumentMethod(NS + "GetListTemplates", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public System.Xml.XmlNode GetListTemplates() {
            object[] results = this.Invoke("GetListTemplates", new object[0]);
            return ((System.Xml.XmlNode)(results[0]));
        }

        [SoapDocumentMethod(NS + "WebUrlFromPageUrl", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public string WebUrlFromPageUrl(string pageUrl) {
            // The page URL travels as text, and the answer comes back as a plain string, not XML.
            object[] results = this.Invoke("WebUrlFromPageUrl", new object[] {
                        pageUrl});
            return ((string)(results[0]));
        }
    }
}
