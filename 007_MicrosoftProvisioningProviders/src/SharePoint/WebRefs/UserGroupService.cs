/*
 * Client for the site's UserGroup web service, covering groups, roles and the users in them. Every
 * public method is a thin pass-through: it packs its arguments, in signature order, into the array
 * handed to Invoke, which sends a wrapped literal SOAP request named after the method. The void
 * calls return nothing, and every other call returns the reply's single XmlNode. Nothing is
 * validated on the client, so a bad name, mask or XML fragment surfaces as an exception from
 * Invoke; unlike Permissions, no call here swallows SOAP faults.
 */
namespace Microsoft.Provisioning.Providers.SharePoint.WebRefs {
    using System.Xml;
    using System.Web.Services.Protocols;
    using System.Web.Services.Description;

    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="UserGroupSoap", Namespace=Admin.NS)]
    public class UserGroup : System.Web.Services.Protocols.SoapHttpClientProtocol {
        /// <summary>
        /// Must stay a const: it feeds the SoapDocumentMethod attributes, whose arguments can only
        /// be constants.
        /// </summary>
        private const string NS = Admin.NS;

        public UserGroup(string target) {
            // The UserGroup path is appended to the target unchanged, with no check for a trailing
            // slash in target.
            this.Url = target + "/_vti_bin/UserGroup.asmx";
            PrepareSoap.Prepare(this);
        }

        /// <summary>
        /// Each attribute marks the call as document/literal with wrapped parameters. The request
        /// body is therefore one element named after the method, holding one child per argument,
        /// and the SOAPAction header is NS followed by the method name.
        /// </summary>
        [SoapDocumentMethod(NS + "AddGroup", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void AddGroup(string groupName, string ownerIdentifier, string ownerType, string defaultUserLoginName, string description) {
            // The five values go out in this order as elements named after the parameters, so
            // renaming a parameter changes the element the service receives.
            this.Invoke("AddGroup", new object[] {
                        groupName, ownerIdentifier, ownerType, defaultUserLoginName, description});
        }

        [SoapDocumentMethod(NS + "RemoveGroup", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void RemoveGroup(string groupName) {
            // The string passed to Invoke has to equal this method's name, because Invoke looks up
            // the method's SOAP mapping by it.
            this.Invoke("RemoveGroup", new object[] {
                        groupName});
        }

        [SoapDocumentMethod(NS + "AddRole", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void AddRole(string roleName, string description, int permissionMask) {
            // permissionMask is sent as a signed 32-bit integer exactly as given; no bits are
            // checked or combined here.
            this.Invoke("AddRole", new object[] {
                        roleName, description, permissionMask});
        }

        [SoapDocumentMethod(NS + "RemoveRole", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void RemoveRole(string roleName) {
            // Removal by name alone; a missing role is reported only through whatever Invoke
            // throws.
            this.Invoke("RemoveRole", new object[] {
                        roleName});
        }

        [SoapDocumentMethod(NS + "AddGroupToRole", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void AddGroupToRole(string roleName, string groupName) {
            // The role name goes first and the group name second, matching the parameter list;
            // both are plain strings.
            this.Invoke("AddGroupToRole", new object[] {
                        roleName, groupName});
        }

        [SoapDocumentMethod(NS + "RemoveGroupFromRole", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void RemoveGroupFromRole(string roleName, string groupName) {
            // The argument order matches AddGroupToRole: role before group.
            this.Invoke("RemoveGroupFromRole", new object[] {
                        roleName, groupName});
        }

        [SoapDocumentMethod(NS + "AddUserCollectionToGroup", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void AddUserCollectionToGroup(string groupName, XmlNode usersInfoXml) {
            // The XmlNode is written inside the usersInfoXml element as given; its shape is not
            // checked before sending.
            this.Invoke("AddUserCollectionToGroup", new object[] {
                        groupName, usersInfoXml});
        }

        [SoapDocumentMethod(NS + "RemoveUserCollectionFromGroup", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void RemoveUserCollectionFromGroup(string groupName, XmlNode userLoginNamesXml) {
            // Takes login names as an XmlNode, not a string array, so callers build the fragment
            // themselves.
            this.Invoke("RemoveUserCollectionFromGroup", new object[] {
                        groupName, userLoginNamesXml});
        }

        [SoapDocumentMethod(NS + "AddUserCollectionToRole", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void AddUserCollectionToRole(string roleName, XmlNode usersInfoXml) {
            // Same XML argument pattern as AddUserCollectionToGroup, aimed at a role.
            this.Invoke("AddUserCollectionToRole", new object[] {
                        roleName, usersInfoXml});
        }

        [SoapDocumentMethod(NS + "RemoveUserCollectionFromRole", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void RemoveUserCollectionFromRole(string roleName, XmlNode userLoginNamesXml) {
            // Same pattern as RemoveUserCollectionFromGroup, but keyed by role name.
            this.Invoke("RemoveUserCollectionFromRole", new object[] {
                        roleName, userLoginNamesXml});
        }

        [SoapDocumentMethod(NS + "RemoveUserCollectionFromSite", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void RemoveUserCollectionFromSite(XmlNode userLoginNamesXml) {
            // The only removal here that takes no group or role name: just the XML list of logins.
            this.Invoke("RemoveUserCollectionFromSite", new object[] {
                        userLoginNamesXml});
        }

        [SoapDocumentMethod(NS + "RemoveUserFromWeb", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void RemoveUserFromWeb(string userLoginName) {
            // Takes a single login as a string, unlike the XML-based collection removals.
            this.Invoke("RemoveUserFromWeb", new object[] {
                        userLoginName});
        }

        [SoapDocumentMethod(NS + "UpdateGroupInfo", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void UpdateGroupInfo(string oldGroupName, string groupName, string ownerIdentifier, string ownerType, string description) {
            // The old group name is sent first, ahead of the new name and the other values, in the
            // order shown.
            this.Invoke("UpdateGroupInfo", new object[] {
                        oldGroupName, groupName, ownerIdentifier, ownerType, description});
        }

        [SoapDocumentMethod(NS + "UpdateRoleInfo", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void UpdateRoleInfo(string oldRoleName, string roleName, string description, int permissionMask) {
            // Same old-name-first order as UpdateGroupInfo, with the permission mask last as an
            // int.
            this.Invoke("UpdateRoleInfo", new object[] {
                        oldRoleName, roleName, description, permissionMask});
        }

        [SoapDocumentMethod(NS + "UpdateUserInfo", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void UpdateUserInfo(string userLoginName, string userName, string userEmail, string userNotes) {
            // All four values are sent as strings in the order listed.
            this.Invoke("UpdateUserInfo", new object[] {
                        userLoginName, userName, userEmail, userNotes});
        }

        [SoapDocumentMethod(NS + "GetAllUserCollectionFromWeb", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public XmlNode GetAllUserCollectionFromWeb() {
            // An empty argument array matches the method's empty parameter list; the request is
            // just the wrapper element.
            object[] results = this.Invoke("GetAllUserCollectionFromWeb", new object[0]);
            // The reply's XmlNode comes back unchanged; this class does not parse it, so callers
            // walk it themselves.
            return ((XmlNode)(results[0]));
        }

        [SoapDocumentMethod(NS + "GetGroupCollection", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public XmlNode GetGroupCollection(XmlNode groupNamesXml) {
            // The group names are passed as an XML node rather than a list, so the caller supplies
            // the whole fragment.
            object[] results = this.Invoke("GetGroupCollection", new object[] {
                        groupNamesXml});
            return ((XmlNode)(results[0]));
        }

        [SoapDocumentMethod(NS + "GetGroupCollectionFromRole", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public XmlNode GetGroupCollectionFromRole(string roleName) {
            // Lookup by role name; the answer is returned as the raw node without inspection.
            object[] results = this.Invoke("GetGroupCollectionFromRole", new object[] {
                        roleName});
            return ((XmlNode)(results[0]));
        }

        [SoapDocumentMethod(NS + "GetGroupCollectionFromSite", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public XmlNode GetGroupCollectionFromSite() {
            // No arguments; returns the raw XmlNode from results[0], as the other queries do.
            object[] results = this.Invoke("GetGroupCollectionFromSite", new object[0]);
            return ((XmlNode)(results[0]));
        }

        [SoapDocumentMethod(NS + "GetGroupCollectionFromUser", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public XmlNode GetGroupCollectionFromUser(string userLoginName) {
            // Takes a login name as text, in contrast to GetUserCollection, which takes XML.
            object[] results = this.Invoke("GetGroupCollectionFromUser", new object[] {
                        userLoginName});
            return ((XmlNode)(results[0]));
        }

        [SoapDocumentMethod(NS + "GetGroupCollectionFromWeb", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public XmlNode GetGroupCollectionFromWeb() {
            // Web-scoped counterpart of GetGroupCollectionFromSite, with the same empty request.
            object[] results = this.Invoke("GetGroupCollectionFromWeb", new object[0]);
            return ((XmlNode)(results[0]));
        }

        [SoapDocumentMethod(NS + "GetGroupInfo", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public XmlNode GetGroupInfo(string groupName) {
            // Returns the raw XmlNode; no group fields are extracted here.
            object[] results = this.Invoke("GetGroupInfo", new object[] {
                        groupName});
            return ((XmlNode)(results[0]));
        }

        [SoapDocumentMethod(NS + "GetRoleCollection", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public XmlNode GetRoleCollection(XmlNode roleNamesXml) {
            // Mirrors GetGroupCollection: role names go in as an XmlNode.
            object[] results = this.Invoke("GetRoleCollection", new object[] {
                        roleNamesXml});
            return ((XmlNode)(results[0]));
        }

        [SoapDocumentMethod(NS + "GetRoleCollectionFromGroup", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public XmlNode GetRoleCollectionFromGroup(string groupName) {
            // The group name is sent as text; the reply node is handed back without inspection.
            object[] results = this.Invoke("GetRoleCollectionFromGroup", new object[] {
                        groupName});
            return ((XmlNode)(results[0]));
        }

        [SoapDocumentMethod(NS + "GetRoleCollectionFromUser", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public XmlNode GetRoleCollectionFromUser(string userLoginName) {
            object[] results = this.Invoke("GetRoleCollectionFromUser", new object[] {
                        userLoginName});
            return ((XmlNode)(results[0]));
        }

        [SoapDocumentMethod(NS + "GetRoleCollectionFromWeb", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public XmlNode GetRoleCollectionFromWeb() {
            // Takes no input; the whole result is the single XmlNode at results[0].
            object[] results = this.Invoke("GetRoleCollectionFromWeb", new object[0]);
            return ((XmlNode)(results[0]));
        }

        [SoapDocumentMethod(NS + "GetRoleInfo", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public XmlNode GetRoleInfo(string roleName) {
            // Like GetGroupInfo, but keyed by role name.
            object[] results = this.Invoke("GetRoleInfo", new object[] {
                        roleName});
            return ((XmlNode)(results[0]));
        }

        [SoapDocumentMethod(NS + "GetUserCollection", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public XmlNode GetUserCollection(XmlNode userLoginNamesXml) {
            // The login names must already be wrapped in XML by the caller.
            object[] results = this.Invoke("GetUserCollection", new object[] {
                        userLoginNamesXml});
            return ((XmlNode)(results[0]));
        }

        [SoapDocumentMethod(NS + "GetUserCollectionFromGroup", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public XmlNode GetUserCollectionFromGroup(string groupName) {
            object[] results = this.Invoke("GetUserCollectionFromGroup", new object[] {
                        groupName});
            return ((XmlNode)(results[0]));
        }

        [SoapDocumentMethod(NS + "GetUserCollectionFromRole", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public XmlNode GetUserCollectionFromRole(string roleName) {
            // Role-keyed counterpart of GetUserCollectionFromGroup.
            object[] results = this.Invoke("GetUserCollectionFromRole", new object[] {
                        roleName});
            return ((XmlNode)(results[0]));
        }

        [SoapDocumentMethod(NS + "GetUserCollectionFromSite", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public XmlNode GetUserCollectionFromSite() {
            // This call and GetUserCollectionFromWeb are separate requests, one scoped by Site and
            // one by Web in their names; both send no arguments and return the raw node.
            object[] results = this.Invoke("GetUserCollectionFromSite", new object[0]);
            return ((XmlNode)(results[0]));
        }

        [SoapDocumentMethod(NS + "GetUserCollectionFromWeb", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public XmlNode GetUserCollectionFromWeb() {
            object[] results = this.Invoke("GetUserCollectionFromWeb", new object[0]);
            return ((XmlNode)(results[0]));
        }

        [SoapDocumentMethod(NS + "GetUserInfo", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public XmlNode GetUserInfo(string userLoginName) {
            // A single login goes in and a single XmlNode comes out.
            object[] results = this.Invoke("GetUserInfo", new object[] {
                        userLoginName});
            return ((XmlNode)(results[0]));
        }

        [SoapDocumentMethod(NS + "GetUserLoginFromEmail", RequestNamespace=NS, ResponseNamespace=NS, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public XmlNode GetUserLoginFromEmail(XmlNode emailXml) {
            // The email addresses are sent as an XmlNode, not a string, and the answer is likewise
            // an XmlNode.
            object[] results = this.Invoke("GetUserLoginFromEmail", new object[] {
                        emailXml});
            return ((XmlNode)(results[0]));
        }
    }
}
