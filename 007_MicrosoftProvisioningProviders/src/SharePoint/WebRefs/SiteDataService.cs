/*
 * Client for the site's SiteData web service, plus the plain classes its answers are read into.
 * Each call passes its inputs to Invoke by position. The reply's return value and out values come
 * back in one object array, which the method casts into its result and out parameters. The nested
 * types are filled by XmlSerializer from the response elements, matched by field name in the
 * Admin.NS namespace. All calls but GetListItems return a uint alongside their out data, while
 * GetListItems returns its result as one string.
 */
namespace Microsoft.Provisioning.Providers.SharePoint.WebRefs {
    using System;
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    using System.Web.Services.Description;

    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="SiteDataSoap", Namespace=Admin.NS)]
    public class SiteData : System.Web.Services.Protocols.SoapHttpClientProtocol {
        /// <summary>
        /// A const because attribute arguments must be compile-time constants; the SOAP action of
        /// each method is this value followed directly by the method name.
        /// </summary>
        private const string NS = Admin.NS;

        public SiteData(string target) {
            // The endpoint is the target with the SiteData path appended unchanged.
            this.Url = target + "/_vti_bin/SiteData.asmx";
            PrepareSoap.Prepare(this);
        }

        // In each wrapped response, results[0] holds the return value and the out parameters
        // follow in declaration order.
        [SoapDocumentMethod(NS + "EnumerateFolder", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public uint EnumerateFolder(string strFolderUrl, out _sFPUrl[] vUrls) {
            // The method name string must match the C# method name, since Invoke finds the
            // method's SOAP description by it; the parameter names become the request's element
            // names.
            object[] results = this.Invoke("EnumerateFolder", new object[] {
                        strFolderUrl});
            vUrls = ((_sFPUrl[])(results[1]));
            // results[0] is unboxed, so it must be exactly a uint; a different boxed type throws
            // InvalidCastException.
            return ((uint)(results[0]));
        }

        [SoapDocumentMethod(NS + "GetAttachments", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public uint GetAttachments(string strListName, string strItemId, out string[] vAttachments) {
            object[] results = this.Invoke("GetAttachments", new object[] {
                        strListName, strItemId});
            vAttachments = ((string[])(results[1]));
            return ((uint)(results[0]));
        }

        [SoapDocumentMethod(NS + "GetList", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public uint GetList(string strListName, out _sListMetadata sListMetadata, out _sProperty[] vProperties) {
            object[] results = this.Invoke("GetList", new object[] {
                        strListName});
            sListMetadata = ((_sListMetadata)(results[1]));
            vProperties = ((_sProperty[])(results[2]));
            return ((uint)(results[0]));
        }

        [SoapDocumentMethod(NS + "GetListCollection", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public uint GetListCollection(out _sList[] vLists) {
            // No arguments are sent, so the request carries only the wrapper element.
            object[] results = this.Invoke("GetListCollection", new object[0]);
            vLists = ((_sList[])(results[1]));
            return ((uint)(results[0]));
        }

        [SoapDocumentMethod(NS + "GetSite", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public uint GetSite(out _sSiteMetadata sSiteMetadata, out _sWebWithTime[] vWebs, out string strUsers, out string strGroups, out string[] vGroups) {
            // Five out values map to results[1] through results[5] in the order the parameters are
            // declared; reordering the out parameters means shifting these indexes too.
            object[] results = this.Invoke("GetSite", new object[0]);
            sSiteMetadata = ((_sSiteMetadata)(results[1]));
            vWebs = ((_sWebWithTime[])(results[2]));
            strUsers = ((string)(results[3]));
            strGroups = ((string)(results[4]));
            vGroups = ((string[])(results[5]));
            return ((uint)(results[0]));
        }

        [SoapDocumentMethod(NS + "GetSiteAndWeb", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public uint GetSiteAndWeb(string strUrl, out string strSite, out string strWeb) {
            object[] results = this.Invoke("GetSiteAndWeb", new object[] {
                        strUrl});
            strSite = ((string)(results[1]));
            strWeb = ((string)(results[2]));
            return ((uint)(results[0]));
        }

        [SoapDocumentMethod(NS + "GetWeb", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public uint GetWeb(out _sWebMetadata sWebMetadata, out _sWebWithTime[] vWebs, out _sListWithTime[] vLists, out _sFPUrl[] vFPUrls, out string strRoles, out string[] vRolesUsers, out string[] vRolesGroups) {
            // Seven out values fill results[1] to results[7]; the uint return stays at index 0.
            object[] results = this.Invoke("GetWeb", new object[0]);
            sWebMetadata = ((_sWebMetadata)(results[1]));
            vWebs = ((_sWebWithTime[])(results[2]));
            vLists = ((_sListWithTime[])(results[3]));
            vFPUrls = ((_sFPUrl[])(results[4]));
            strRoles = ((string)(results[5]));
            vRolesUsers = ((string[])(results[6]));
            vRolesGroups = ((string[])(results[7]));
            return ((uint)(results[0]));
        }

        [SoapDocumentMethod(NS + "GetListItems", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public string GetListItems(string strListName, string strQuery, string strViewFields, uint uRowLimit) {
            // uRowLimit is sent as an unsigned number. strQuery and strViewFields are passed as
            // plain strings, not XML nodes, so any markup in them travels as escaped text.
            object[] results = this.Invoke("GetListItems", new object[] {
                        strListName, strQuery, strViewFields, uRowLimit});
            return ((string)(results[0]));
        }
    }

    /// <remarks/>
    [XmlType(Namespace=Admin.NS)]
    public class _sFPUrl {
        /// <summary>
        /// Public fields map one to one onto response child elements of the same name; a renamed
        /// field no longer matches and is left at its default value when the reply is read.
        /// </summary>
        public string Url;
        /// <summary>
        /// Read as an XML dateTime; a value that does not parse makes the whole deserialization
        /// fail rather than just this field.
        /// </summary>
        public DateTime LastModified;
        public bool IsFolder;
    }

    /// <remarks/>
    [XmlType(Namespace=Admin.NS)]
    public class _sProperty {
        public string Name;
        public string Title;
        public string Type;
    }

    /// <remarks/>
    [XmlType(Namespace=Admin.NS)]
    public class _sWebWithTime {
        public string Url;
        public DateTime LastModified;
    }

    /// <remarks/>
    [XmlType(Namespace=Admin.NS)]
    public class _sListWithTime {
        public string InternalName;
        public DateTime LastModified;
        public bool IsEmpty;
    }

    /// <remarks/>
    [XmlType(Namespace=Admin.NS)]
    public class _sList {
        public string InternalName;
        public string Title;
        public string Description;
        public string BaseType;
        public string BaseTemplate;
        public string DefaultViewUrl;
        /// <summary>
        /// Unlike the other LastModified fields this one is a string, so its text is kept as sent
        /// and never parsed as a date.
        /// </summary>
        public string LastModified;
        public string PermId;
        public bool InheritedSecurity;
        public bool AllowAnonymousAccess;
        public bool AnonymousViewListItems;
    }

    /// <remarks/>
    [XmlType(Namespace=Admin.NS)]
    public class _sListMetadata {
        public string Title;
        public string Description;
        public string BaseType;
        public string BaseTemplate;
        public string DefaultViewUrl;
        public DateTime LastModified;
        public DateTime LastModifiedForceRecrawl;
        public string Author;
        public bool ValidSecurityInfo;
        public bool InheritedSecurity;
        public bool AllowAnonymousAccess;
        public bool AnonymousViewListItems;
        public int ReadSecurity;
        /// <summary>
        /// Held as raw text; nothing in this class parses it.
        /// </summary>
        public string Permissions;
    }

    /// <remarks/>
    [XmlType(Namespace=Admin.NS)]
    public class _sSiteMetadata {
        public DateTime LastModified;
        public DateTime LastModifiedForceRecrawl;
        public bool SmallSite;
        public string PortalUrl;
        public string UserProfileGUID;
        public bool ValidSecurityInfo;
    }

    /// <remarks/>
    [XmlType(Namespace=Admin.NS)]
    public class _sWebMetadata {
        public DateTime LastModified;
        public DateTime LastModifiedForceRecrawl;
        public string WebID;
        public string Title;
        public string Description;
        public string Author;
        /// <summary>
        /// A uint, so a negative value in the reply would fail deserialization.
        /// </summary>
        public uint Language;
        public bool InheritedSecurity;
        public bool AllowAnonymousAccess;
        public bool AnonymousViewListItems;
        public bool ValidSecurityInfo;
        public bool ExternalSecurity;
        public bool IsBucketWeb;
        public bool UsedInAutocat;
        public string CategoryBucketID;
        public string CategoryId;
        public string CategoryIdPath;
        public string CategoryName;
        /// <summary>
        /// Text rather than a bool, so whatever the reply holds is kept verbatim.
        /// </summary>
        public string NoIndex;
        public string Permissions;
    }
}
