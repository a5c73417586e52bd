/*
 * Client for the site's Permissions web service: each public call sends one SOAP request through
 * SoapHttpClientProtocol.Invoke and hands back what the response holds. The constructor fixes the
 * endpoint from the target passed in. The three Try wrappers funnel into one private helper that
 * calls RemovePermission with a fixed member type and discards SOAP faults.
 */
namespace Microsoft.Provisioning.Providers.SharePoint.WebRefs {
    using System.Xml;
    using System.Web.Services.Protocols;
    using System.Web.Services.Description;

    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="PermissionsSoap", Namespace=Admin.NS)]
    public class Permissions : System.Web.Services.Protocols.SoapHttpClientProtocol {
        /// <summary>
        /// A const so the SoapDocumentMethod attributes, which accept only compile-time constants,
        /// can build their action strings from it; each action is this value with the method name
        /// appended directly.
        /// </summary>
        private const string NS = Admin.NS;

        public Permissions(string target) {
            // The path is appended as is: a target "T" gives "T/_vti_bin/Permissions.asmx".
            this.Url = target + "/_vti_bin/Permissions.asmx";
            PrepareSoap.Prepare(this);
        }

        #region Custom methods
        // Removes one member's permission from a list or web (objectType); a member that has none is not an error.
        public void TryRemoveGroupPermission(string objectName, string objectType, string group) {
            TryRemovePermission(objectName, objectType, group, "group");
        }

        public void TryRemoveRolePermission(string objectName, string objectType, string role) {
            TryRemovePermission(objectName, objectType, role, "role");
        }

        public void TryRemoveUserPermission(string objectName, string objectType, string user) {
            TryRemovePermission(objectName, objectType, user, "user");
        }

        /// <summary>
        /// Only SoapException, raised for a fault returned by the service, is swallowed; transport
        /// and other errors still reach the caller.
        /// </summary>
        private void TryRemovePermission(string objectName, string objectType, string name, string type) {
            try {
                this.RemovePermission(objectName, objectType, name, type);
            } catch (SoapException) {
            }
        }
        #endregion

        [SoapDocumentMethod(NS + "GetPermissionCollection", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public XmlNode GetPermissionCollection(string objectName, string objectType) {
            object[] results = this.Invoke("GetPermissionCollection", new object[] {
                        objectName, objectType});
            // The wrapped response's return value arrives as results[0]; the cast throws if it is
            // not an XmlNode.
            return ((XmlNode)(results[0]));
        }

        [SoapDocumentMethod(NS + "AddPermissionCollection", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void AddPermissionCollection(string objectName, string objectType, XmlNode permissionsInfoXml) {
            this.Invoke("AddPermissionCollection", new object[] {
                        objectName, objectType, permissionsInfoXml});
        }

        [SoapDocumentMethod(NS + "RemovePermission", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void RemovePermission(string objectName, string objectType, string permissionIdentifier, string permissionType) {
            this.Invoke("RemovePermission", new object[] {
                        objectName, objectType, permissionIdentifier, permissionType});
        }
    }
}
