/*
 * A SOAP client for the Admin.asmx administration web service below a site. Each method sends a
 * document-literal wrapped call whose SOAPAction is the namespace followed by the operation name,
 * passes its arguments as an array and returns the first result. A SOAP fault from the server
 * surfaces as a SoapException from Invoke.
 */
namespace Microsoft.Provisioning.Providers.SharePoint.WebRefs {
    using System.Web.Services.Protocols;
    using System.Web.Services.Description;

    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="AdminSoap", Namespace=Admin.NS)]
    public class Admin : System.Web.Services.Protocols.SoapHttpClientProtocol {
        public const string NS = "http://schemas.microsoft.com/sharepoint/soap/";

        public Admin(string target) {
            this.Url = target + "/_vti_bin/Admin.asmx";
            PrepareSoap.Prepare(this);
        }

        [SoapDocumentMethod(NS + "CreateSite", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public string CreateSite(string Url, string Title, string Description, int Lcid, string WebTemplate, string OwnerLogin, string OwnerName, string OwnerEmail, string PortalUrl, string PortalName) {
            // The array order must match the parameter order, because Invoke maps the values to
            // the message parts by position.
            object[] results = this.Invoke("CreateSite", new object[] {
                        Url, Title, Description, Lcid, WebTemplate, OwnerLogin, OwnerName, OwnerEmail, PortalUrl, PortalName});
            // results[0] is the operation's return value, cast to string.
            return ((string)(results[0]));
        }

        [SoapDocumentMethod(NS + "DeleteSite", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void DeleteSite(string Url) {
            this.Invoke("DeleteSite", new object[] {
                        Url});
        }

        [SoapDocumentMethod(NS + "GetLanguages", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public System.Xml.XmlNode GetLanguages() {
            object[] results = this.Invoke("GetLanguages", new object[0]);
            return ((System.Xml.XmlNode)(results[0]));
        }

        [SoapDocumentMethod(NS + "RefreshConfigCache", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void RefreshConfigCache(System.Guid VirtualServerId, bool AdminGroupChanged) {
            this.Invoke("RefreshConfigCache", new object[] {
                        VirtualServerId, AdminGroupChanged});
        }
    }
}
