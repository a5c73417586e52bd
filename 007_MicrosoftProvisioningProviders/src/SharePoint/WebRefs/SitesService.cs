/*
 * Calls the SharePoint Sites SOAP web service to list site templates and writes them into an XML
 * document. Sites builds the endpoint from a base site address, and PrepareSoap sets its
 * credentials and timeout before any call is made. The int overload of GetSiteTemplates calls the
 * generated SOAP method, which unpacks the response into a uint return value and a Template array.
 * It then hands the array to TemplateToXml, which adds one templates element holding one template
 * child per entry.
 */
namespace Microsoft.Provisioning.Providers.SharePoint.WebRefs {
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="SitesSoap", Namespace="http://schemas.microsoft.com/sharepoint/soap/")]
    public class Sites : System.Web.Services.Protocols.SoapHttpClientProtocol {
        public Sites(string target) {
            // The suffix is appended as is, so the target should have no trailing slash: a base of
            // server/site becomes server/site/_vti_bin/Sites.asmx.
            this.Url = target + "/_vti_bin/Sites.asmx";
            PrepareSoap.Prepare(this);
        }

        #region Custom methods
        /// <summary>
        /// The int LCID is cast to uint for the SOAP call, and the service's uint return value is
        /// discarded. Each call appends a new templates element, so calling twice on the same
        /// element leaves two lists.
        /// </summary>
        public void GetSiteTemplates(int LCID, System.Xml.XmlElement element) {
            Microsoft.Provisioning.Providers.SharePoint.WebRefs.Template[] templates;
            this.GetSiteTemplates((uint)LCID, out templates);

            TemplateToXml.TranslateList(templates, element);
        }
        #endregion

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/sharepoint/soap/GetSiteTemplates", RequestNamespace="http://schemas.microsoft.com/sharepoint/soap/", ResponseNamespace="http://schemas.microsoft.com/sharepoint/soap/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public uint GetSiteTemplates(uint LCID, out Template[] TemplateList) {
            // Invoke returns the response parts in declaration order: index 0 holds the return
            // value and index 1 holds the out parameter.
            object[] results = this.Invoke("GetSiteTemplates", new object[] {
                        LCID});
            TemplateList = ((Template[])(results[1]));
            return ((uint)(results[0]));
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sharepoint/soap/")]
    public class Template {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ID;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Title;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IsUnique;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IsHidden;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Description;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ImageUrl;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IsCustom;
    }
    
    public class PrepareSoap {
        public static void Prepare(System.Web.Services.Protocols.SoapHttpClientProtocol client) {
            // DefaultCredentials passes the identity of the running process or user to the
            // service.
            client.Credentials = System.Net.CredentialCache.DefaultCredentials;
            // Timeout is in milliseconds, so the service gets 30 seconds to respond.
            client.Timeout = 30000;
        }
    }
    public class TemplateToXml {
        public static void TranslateList(Template[] templates, System.Xml.XmlElement element) {
            // Create Templates List element
            System.Xml.XmlElement templatesElement = element.OwnerDocument.CreateElement("templates");
            element.AppendChild(templatesElement);

            // Iterate over array and create XML
            foreach (Template template in templates) {
                TranslateTemplate(template, templatesElement);
            }
        }

        public static void TranslateTemplate(Template template, System.Xml.XmlElement element) {
            // Create master element
            System.Xml.XmlElement templateElement = element.OwnerDocument.CreateElement("template");
            element.AppendChild(templateElement);

            // Create title
            System.Xml.XmlElement titleElement = element.OwnerDocument.CreateElement("title");
            templateElement.AppendChild(titleElement);
            // InnerText escapes any markup characters in the title, so they appear as text rather
            // than as child nodes.
            titleElement.InnerText = template.Title;

            // Create description
            System.Xml.XmlElement descriptionElement = element.OwnerDocument.CreateElement("description");
            templateElement.AppendChild(descriptionElement);
            descriptionElement.InnerText = template.Description;

            // Create imageUrl
            System.Xml.XmlElement imageElement = element.OwnerDocument.CreateElement("imageUrl");
            templateElement.AppendChild(imageElement);
            imageElement.InnerText = template.ImageUrl;

            // Set Attributes
            templateElement.SetAttribute("id", template.ID.ToString());
            templateElement.SetAttribute("name", template.Name);
            // bool.ToString produces "True" or "False" with a capital letter, so readers of this
            // XML must compare the values in that form.
            templateElement.SetAttribute("isCustom", template.IsCustom.ToString());
            templateElement.SetAttribute("isHidden", template.IsHidden.ToString());
            templateElement.SetAttribute("isUnique", template.IsUnique.ToString());
        }
    }
}
