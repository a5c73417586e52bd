/*
 * Runs SharePoint administration and query requests that arrive as XML strings, as an
 * IMpfLocalProxy. ProcessRequest and RollbackRequest parse the string, read the procedure name
 * from context/executeContext/@procedure, and call the matching _Process or _Rollback method with
 * the executeData element, the rollback array and target. Each Process method reads its inputs
 * from executeData through a _Data helper or EnsureNode, calls a WebRefs service object built from
 * target, and writes results back into executeData. The whole document is then saved back into the
 * caller's string. Where a change can be undone, the Process method fills rollbackData with what
 * its Rollback partner reads, so a Rollback must get the array its Process produced.
 */
using System;
using System.Xml;
using System.IO;
using Microsoft.Provisioning.Providers.Remoting.Xml;
using Microsoft.Provisioning.Providers.SharePoint.WebRefs;
using Microsoft.Provisioning.Providers.SharePoint.Xml;

namespace Microsoft.Provisioning.Providers.SharePoint
{
    /// <summary>
    /// Has no fields other than two constants. Every call therefore builds its own service objects
    /// from target, and calls share no state.
    /// </summary>
    public class Provider : IMpfLocalProxy
    {
        #region Private Variables

        /// <summary>
        /// Type string passed to the Permissions service for webs. UpdateWebPermissions and
        /// UpdateRoleInfo pair it with target as the object name.
        /// </summary>
        private const string Web = "Web";
        /// <summary>
        /// Type string passed to the Permissions service for lists. GetLists also uses it as the
        /// element name for each list entry it writes.
        /// </summary>
        private const string List = "List";

        #endregion

        #region Private Methods

        /// <summary>
        /// Ensures a node exists in the XML document, and then returns it.
        /// </summary>
        /// <param name="executeData"></param>
        /// <param name="nodeName"></param>
        /// <returns></returns>
        private static XmlNode EnsureNode(XmlElement executeData, string nodeName)
        {
            // The XPath is relative to executeData and has no prefix, so it matches only direct
            // children with that name and no namespace. If several match, the first in document
            // order is returned.
            XmlNode node = executeData.SelectSingleNode(nodeName);

            if (node == null)
            {
                // Input problems surface as a plain Exception naming the node, before any service
                // call is made.
                throw new Exception("Missing required input node: " + nodeName);
            }

            return node;
        }

        private static void ImportSharePointElement(XmlElement executeData, XmlNode rtnNode, string name)
        {

            // The "ns" prefix in the XPath below resolves through this Xmlns, built from the
            // response node. The lookup therefore follows the response's own namespace.
            Xmlns xmlns = new Xmlns(rtnNode);
            XmlNode element = rtnNode.SelectSingleNode("ns:" + name , xmlns);
            // The response node belongs to another document and must be imported (deep copy)
            // before it can be appended to executeData. If the response has no element of this
            // name, element is null and the import throws.
            XmlNode newElement = executeData.OwnerDocument.ImportNode(element,true);

            executeData.AppendChild(newElement);
        }



        /// <summary>
        /// Returns a the universal version of the incoming time in "u" (sortable) format
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        private static string Time(System.DateTime d)
        {
            // Converts to UTC before formatting, so every timestamp written by this class has the
            // sortable pattern yyyy-MM-dd HH:mm:ssZ, whatever the server's local zone is.
            return d.ToUniversalTime().ToString("u");
        }

        #endregion

        #region Provider Private implementation

        public void CreateSite_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            // CreateSite_Rollback reads only rollbackData[0]. The site URL stored here is the
            // whole rollback record.
            CreateSite_Data data = new CreateSite_Data();
            data.Read(executeData);
            // The rollback slot is filled before the remote call, so the URL is in place even if
            // CreateSite throws afterwards.
            rollbackData = new string[1];

            rollbackData[0] = data.site.Value;

            Admin svr = new Admin(target);
            
            svr.CreateSite(data.site.Value,
                                data.title.Value,
                                data.description.SafeValue,
                                data.lcid.IntValue,
                                data.webTemplate.SafeValue,
                                data.ownerLogin.SafeValue,
                                data.ownerName.SafeValue,
                                data.ownerEmail.SafeValue,
                                data.portalUrl.SafeValue,
                                data.portalName.SafeValue);
        }

        public void CreateSite_Rollback(XmlElement executeData, ref string[] rollbackData, string target)
        {
            Admin svr = new Admin(target);
            // Deletes the site whose URL CreateSite_Process saved, without re-reading executeData.
            svr.DeleteSite(rollbackData[0]);
        }

        public void DeleteSite_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            DeleteSite_Data data = new DeleteSite_Data();
            data.Read(executeData);
            
            Admin svr = new Admin(target);
            // Nothing about the deleted site is saved, so DeleteSite_Rollback below has nothing to
            // restore from.
            svr.DeleteSite(data.site.Value);
        }

        /// <summary>
        /// Left empty: DeleteSite_Process records no rollback data.
        /// </summary>
        public void DeleteSite_Rollback(XmlElement executeData, ref string[] rollbackData, string target)
        {
        }

        public void GetLanguages_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            Languages_Data data = new Languages_Data();

            Admin svr = new Admin(target);
            // GetLanguages takes no input from executeData. The returned node belongs to the
            // service's document, so it is imported (deep copy) before it is appended.
            XmlNode rtnNode = svr.GetLanguages();

            XmlNode newNode = executeData.OwnerDocument.ImportNode(rtnNode, true);
            executeData.AppendChild(newNode);
        }

        public void RefreshConfigCache_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            RefreshConfigCache_Data data = new RefreshConfigCache_Data();
            data.Read(executeData);

            Admin svr = new Admin(target);
            // new Guid throws FormatException when the GUID value is not a valid GUID string.
            // Convert.ToBoolean(string) accepts "True" or "False" in any letter case and returns
            // false for null.
            svr.RefreshConfigCache(new Guid(data.GUID.Value), Convert.ToBoolean(data.adminGroupChanged.Value));
        }

        /// <summary>
        /// Left empty: a cache refresh records nothing to undo.
        /// </summary>
        public void RefreshConfigCache_Rollback(XmlElement executeData, ref string[] rollbackData, string target)
        {
        }

        public void GetPermissions_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            GetPermissions_Data data = new GetPermissions_Data();
            data.Read(executeData);

            Permissions svr = new Permissions(target);

            // GetPermissions builds its result in executeData's own document, so the node can be
            // appended directly without ImportNode.
            XmlNode rtnNode = GetPermissions(svr, executeData.OwnerDocument,data.name.Value,data.type.Value);
            executeData.AppendChild(rtnNode);
        }

        /// <summary>
        /// Turns the service's permission collection into a Permissions element with Users, Groups
        /// and Roles children. All three children are always present, even when empty. The element
        /// is created in doc but not attached; the caller decides where it goes.
        /// </summary>
        public static XmlElement GetPermissions(Permissions service, XmlDocument doc, string name, string type)
        {
            XmlNode permColl = service.GetPermissionCollection(name, type);

            Xmlns xmlNamespaceManager = new Xmlns(permColl);

            XmlElement rtnNode = doc.CreateElement("Permissions");
            XmlElement users = doc.CreateElement("Users");
            XmlElement groups = doc.CreateElement("Groups");
            XmlElement roles = doc.CreateElement("Roles");

            rtnNode.AppendChild(users);
            rtnNode.AppendChild(groups);
            rtnNode.AppendChild(roles);

            // The returned permission collection is queried by namespace through the ns prefix.
            // Permission entries outside ns:Permissions/ns:Permission are ignored.
            XmlNodeList p = permColl.SelectNodes("ns:Permissions/ns:Permission", xmlNamespaceManager);

            foreach (XmlNode ndPerm in p)
            {
                XmlElement e = (XmlElement)ndPerm;
                // Each entry lands in exactly one bucket. MemberIsUser equal to "True" makes a
                // User. Otherwise MemberGlobal equal to "True" makes a Group, and anything else
                // makes a Role. Both are exact, case-sensitive string comparisons.
                string isUser = e.GetAttribute("MemberIsUser");

                if (isUser == "True")
                {
                    XmlElement Elm = doc.CreateElement("User");
                    users.AppendChild(Elm);
                    string uid = e.GetAttribute("UserLogin");
                    // Missing source attributes become empty strings, because GetAttribute returns
                    // "" for an absent attribute. An entry without UserLogin still yields a User
                    // with LoginName="".
                    Elm.SetAttribute("LoginName", uid);

                    string mask = e.GetAttribute("Mask");
                    Elm.SetAttribute("PermissionMask", mask);
                }
                else
                {
                    string global = e.GetAttribute("MemberGlobal");
                    if (global == "True")
                    {
                        XmlElement Elm = doc.CreateElement("Group");
                        groups.AppendChild(Elm);
                        string uid = e.GetAttribute("GroupName");
                        Elm.SetAttribute("GroupName", uid);

                        string mask = e.GetAttribute("Mask");
                        Elm.SetAttribute("PermissionMask", mask);
                    }
                    else
                    {
                        XmlElement Elm = doc.CreateElement("Role");
                        roles.AppendChild(Elm);
                        string uid = e.GetAttribute("RoleName");
                        Elm.SetAttribute("RoleName", uid);

                        string mask = e.GetAttribute("Mask");
                        Elm.SetAttribute("PermissionMask", mask);
                    }
                }
            }

            return rtnNode;
        }



        public void SetListPermissions_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            SetListPermissions_Data data = new SetListPermissions_Data();
            data.Read(executeData);

            // For lists, the list name is the object the permission service works on. For webs,
            // UpdateWebPermissions uses target instead.
            string perm = data.name.Value;

            Permissions svr = new Permissions(target);
            XmlNode newPerms = EnsureNode(executeData, "Permissions");
            // PermissionState is built before AddPermissionCollection runs, so anything it reads
            // through svr reflects the permissions as they were before this request. The catch
            // block and RollbackData both depend on that earlier snapshot.
            PermissionState state = new PermissionState(svr, newPerms, perm, Provider.List);

            // The new collection is applied first. The loops then take away the groups, roles and
            // users that PermissionState lists for removal.
            svr.AddPermissionCollection(perm, Provider.List, newPerms);

            try
            {
                // Removals go in group, role, user order. RollbackPermissions reads its three
                // collections in the same order.
                foreach (string group in state.removeGroupOnProcess)
                { svr.RemovePermission(perm, Provider.List, group, "group"); }

                foreach (string role in state.removeRoleOnProcess)
                { svr.RemovePermission(perm, Provider.List, role, "role"); }

                foreach (string user in state.removeUserOnProcess)
                { svr.RemovePermission(perm, Provider.List, user, "user"); }
            }
            catch (Exception ex)
            {
                //rollback replace on exception
                svr.AddPermissionCollection(perm, Provider.List, state.Permissions);
                throw ex;
            }

            // rollbackData is handed out only after the add and every removal succeed. On failure
            // the earlier snapshot is written back and the exception is rethrown instead.
            rollbackData = state.RollbackData;
        }

        public void SetListPermissions_Rollback(XmlElement executeData, ref string[] rollbackData, string target)
        {
            // Restores a list's permissions from the data SetListPermissions_Process stored.
            RollbackPermissions(rollbackData, target, Provider.List);
        }

        // Undoes a PermissionState's change to a list or web (type) from its RollbackData.
        private static void RollbackPermissions(string[] rollbackData, string target, string type)
        {
            Permissions svr = new Permissions(target);
            
            // Layout read here: two strings and three collections. Strings[0] is the list name (or
            // the web's URL) and Strings[1] the saved permissions XML. Collections[0..2] are group, role
            // and user names, matching the group/role/user order used in SetListPermissions_Process.
            RollbackData rb = new RollbackData(2, 3, rollbackData);
            XmlDocument xdoc = new XmlDocument();
            // The saved permissions XML is reapplied first. Then each group, role and user name in
            // the saved collections is passed to a TryRemove call on the same object.
            xdoc.LoadXml(rb.Strings[1]);
            XmlNode rightsNode = xdoc.DocumentElement;
            svr.AddPermissionCollection(rb.Strings[0], type, rightsNode);

            // TryRemove variants are used here instead of the RemovePermission calls made during
            // processing.
            foreach (string group in rb.Collections[0])
            {
                svr.TryRemoveGroupPermission(rb.Strings[0], type, group);
            }
            foreach (string role in rb.Collections[1])
            {
                svr.TryRemoveRolePermission(rb.Strings[0], type, role);
            }
            foreach (string user in rb.Collections[2])
            {
                svr.TryRemoveUserPermission(rb.Strings[0], type, user);
            }
        }

        public void UpdateWebPermissions_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            UpdateWebPermissions_Data data = new UpdateWebPermissions_Data();
            data.Read(executeData);

            Permissions svr = new Permissions(target);
            XmlNode newPerms = EnsureNode(executeData, "Permissions");
            // target serves both as the service address and as the web's name for the permission
            // calls.
            PermissionState state = new PermissionState(svr, newPerms, target, Provider.Web);

            // Unlike the list case, rollbackData is set before the new permissions are applied,
            // and no per-member removals follow.
            rollbackData = state.RollbackData;

            // Replaces the web's permission collection with the Permissions node taken from the
            // request.
            svr.AddPermissionCollection(target, Provider.Web, newPerms);
        }

        public void UpdateWebPermissions_Rollback(XmlElement executeData, ref string[] rollbackData, string target)
        {
            RollbackPermissions(rollbackData, target, Provider.Web);
        }

        public void EnumerateFolder_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            EnumerateFolder_Data data = new EnumerateFolder_Data();
            data.Read(executeData);
            
            SiteData sItem = new SiteData(target);
            _sFPUrl[] urls;
            // The service returns the folder's entries through an out array, which may be null. A
            // null array still produces an empty urls element.
            sItem.EnumerateFolder(data.folderUrl.Value, out urls);

            XmlDocument xdoc = executeData.OwnerDocument;
            xdoc.CreateDocumentFragment();

            XmlElement urlNodes = xdoc.CreateElement("urls");
            // The urls container is appended before the loop, so the response always holds it.
            executeData.AppendChild(urlNodes);

            if (urls != null)
            {
                foreach (_sFPUrl url in urls)
                {
                    XmlElement urlNode = xdoc.CreateElement("url");
                    urlNodes.AppendChild(urlNode);
                    // Booleans are written as "1" or "0" and times through Time, the same encoding
                    // the other metadata writers in this class use.
                    urlNode.SetAttribute("isFolder", (url.IsFolder) ? "1" : "0");
                    urlNode.SetAttribute("lastModified", Time(url.LastModified));
                    urlNode.SetAttribute("url", url.Url);
                }
            }
        }

        public void GetAttachments_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            GetAttachments_Data data = new GetAttachments_Data();
            data.Read(executeData);

            SiteData sItem = new SiteData(target);

            string[] urls;
            // The list name and item id are passed through as strings. A null result still leaves
            // an empty attachments element in executeData.
            sItem.GetAttachments(data.list.Value, data.itemId.Value, out urls);

            XmlDocument xdoc = executeData.OwnerDocument;
            xdoc.CreateDocumentFragment();

            XmlElement urlNodes = xdoc.CreateElement("attachments");
            executeData.AppendChild(urlNodes);

            if (urls != null)
            {
                foreach (string url in urls)
                {
                    XmlElement urlNode = xdoc.CreateElement("attachment");
                    urlNodes.AppendChild(urlNode);
                    urlNode.SetAttribute("url", url);
                }
            }
        }

        public void GetList_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            GetList_Data data = new GetList_Data();
            data.Read(executeData);

            SiteData sItem = new SiteData(target);

            _sListMetadata metaData;
            _sProperty[] fields;
            // GetList returns the list's metadata object and its field array through out
            // parameters. The fields array is checked for null below; metaData is used without a
            // check.
            sItem.GetList(data.list.Value, out metaData, out fields);

            XmlDocument xdoc = executeData.OwnerDocument;
            XmlDocumentFragment xmlFrag = xdoc.CreateDocumentFragment();


            XmlElement metaDataNode = xdoc.CreateElement("metaData");
            executeData.AppendChild(metaDataNode);
            metaDataNode.SetAttribute("title", metaData.Title);
            metaDataNode.SetAttribute("description", metaData.Description);
            metaDataNode.SetAttribute("baseType", metaData.BaseType);
            metaDataNode.SetAttribute("baseTemplate", metaData.BaseTemplate);
            metaDataNode.SetAttribute("defaultViewUrl", metaData.DefaultViewUrl);
            metaDataNode.SetAttribute("lastModified", Time(metaData.LastModified));
            metaDataNode.SetAttribute("lastModifiedForceRecrawl", Time(metaData.LastModifiedForceRecrawl));
            metaDataNode.SetAttribute("author", metaData.Author);
            metaDataNode.SetAttribute("allowAnonymousAccess", (metaData.AllowAnonymousAccess) ? "1" : "0");
            metaDataNode.SetAttribute("anonymousViewListItems", (metaData.AnonymousViewListItems) ? "1" : "0");
            metaDataNode.SetAttribute("inheritedSecurity", (metaData.InheritedSecurity) ? "1" : "0");
            metaDataNode.SetAttribute("validSecurityInfo", (metaData.ValidSecurityInfo) ? "1" : "0");
            // ReadSecurity is written with its default ToString form, not the "1"/"0" encoding
            // used for the booleans above.
            metaDataNode.SetAttribute("readSecurity", metaData.ReadSecurity.ToString());

            // The permissions come back as an XML string. Parsing it into the fragment and
            // appending FirstChild moves that root node out of the fragment and under metaData.
            xmlFrag.InnerXml = metaData.Permissions;
            metaDataNode.AppendChild(xmlFrag.FirstChild);

            // Fields is added as a child of metaData, after the permissions node, not as a sibling
            // of metaData.
            XmlElement fieldsNode = xdoc.CreateElement("Fields");
            metaDataNode.AppendChild(fieldsNode);

            //add fields metadata
            if (fields != null)
            {
                foreach (_sProperty field in fields)
                {
                    XmlElement fieldNode = xdoc.CreateElement("Field");
                    fieldsNode.AppendChild(fieldNode);
                    fieldNode.SetAttribute("name", field.Name);
                    fieldNode.SetAttribute("title", field.Title);
                    fieldNode.SetAttribute("type", field.Type);
                }
            }
        }

        public void GetLists_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            GetLists_Data data = new GetLists_Data();
            data.Read(executeData);

            SiteData sItem = new SiteData(target);

            _sList[] lists;
            sItem.GetListCollection(out lists);

            XmlDocument xdoc = executeData.OwnerDocument;
            xdoc.CreateDocumentFragment();

            XmlElement listsNode = xdoc.CreateElement("Lists");
            executeData.AppendChild(listsNode);

            if (lists != null)
            {
                foreach (_sList list in lists)
                {
                    XmlElement listNode = xdoc.CreateElement(Provider.List);
                    listsNode.AppendChild(listNode);
                    listNode.SetAttribute("guid", list.InternalName);
                    listNode.SetAttribute("title", list.Title);
                    listNode.SetAttribute("description", list.Description);
                    listNode.SetAttribute("baseType", list.BaseType);
                    listNode.SetAttribute("baseTemplate", list.BaseTemplate);
                    listNode.SetAttribute("defaultViewUrl", list.DefaultViewUrl);
                    listNode.SetAttribute("lastModified", list.LastModified);
                    listNode.SetAttribute("permID", list.PermId);
                    listNode.SetAttribute("inheritedSecurity", (list.InheritedSecurity) ? "1" : "0");
                    listNode.SetAttribute("allowAnonymousAccess", (list.AllowAnonymousAccess) ? "1" : "0");
                    listNode.SetAttribute("anonymousViewListItems", (list.AnonymousViewListItems) ? "1" : "0");
				}
            }
        }

        public void GetSite_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            GetSite_Data data = new GetSite_Data();
            data.Read(executeData);

            SiteData sItem = new SiteData(target);

            _sSiteMetadata metaData;
            _sWebWithTime[] webs;
            string users;
            string webPerms;
            string[] groups;
            // GetSite returns five parts: site metadata, subwebs with times, a users string, the
            // web permissions XML and one XML string per group. The users string is not written to
            // the response.
            sItem.GetSite(out metaData, out webs, out users, out webPerms, out groups);

            XmlDocument xdoc = executeData.OwnerDocument;
            XmlDocumentFragment xmlFrag = xdoc.CreateDocumentFragment();

            XmlElement webNode = xdoc.CreateElement("web");
            executeData.AppendChild(webNode);

            XmlElement metaDataNode = xdoc.CreateElement("metaData");
            webNode.AppendChild(metaDataNode);
            metaDataNode.SetAttribute("lastModified", Time(metaData.LastModified));
            metaDataNode.SetAttribute("lastModifiedForceRecrawl", Time(metaData.LastModifiedForceRecrawl));
            metaDataNode.SetAttribute("smallSite", (metaData.SmallSite) ? "1" : "0");
            metaDataNode.SetAttribute("portalUrl", metaData.PortalUrl);
            metaDataNode.SetAttribute("userProfileGUID", metaData.UserProfileGUID);
            metaDataNode.SetAttribute("validSecurityInfo", (metaData.ValidSecurityInfo) ? "1" : "0");

            // SitesWithTime is always appended. When webs is null it stays empty.
            XmlElement websNode = xdoc.CreateElement("SitesWithTime");
            webNode.AppendChild(websNode);

            if (webs != null)
            {
                foreach (_sWebWithTime web in webs)
                {
                    XmlElement wNode = xdoc.CreateElement("SiteWithTime");
                    websNode.AppendChild(wNode);
                    wNode.SetAttribute("timeZ", Time(web.LastModified));
                    wNode.SetAttribute("url", web.Url);
                }
            }

            // Reassigning InnerXml replaces whatever the fragment held before, so one fragment is
            // reused for every parse in this method.
            xmlFrag.InnerXml = webPerms;

            XmlElement WebGroups = (XmlElement)xmlFrag.FirstChild;
            webNode.AppendChild(WebGroups);

            // The Group nodes are selected without a prefix, so they must be un-namespaced
            // children of the parsed permissions root.
            XmlNodeList WebGroupNodes = WebGroups.SelectNodes("Group");
            int i = 0;
            foreach (XmlNode node in WebGroupNodes) //foreach Group
            {
                XmlElement WebGroup = (XmlElement)node;
                // Pairs the i-th Group node with groups[i] by position. Example: with Group nodes
                // A and B, groups[0] goes inside A and groups[1] inside B.
                xmlFrag.InnerXml = groups[i];
                WebGroup.AppendChild(xmlFrag.FirstChild);

                i++;
            }

        }

        public void GetSiteAndWeb_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            GetSiteAndWeb_Data data = new GetSiteAndWeb_Data();
            data.Read(executeData);

            SiteData svr = new SiteData(target);
            string webUrl;
            string siteUrl;
            // target is both the service address and the URL being resolved. The site and web URLs
            // are written back into executeData through data.Write.
            svr.GetSiteAndWeb(target, out siteUrl, out webUrl);
            data.site.Value = siteUrl;
            data.web.Value = webUrl;
            data.Write(executeData);
        }

        public void GetWeb_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            GetWeb_Data data = new GetWeb_Data();
            data.Read(executeData);

            SiteData sItem = new SiteData(target);

            _sWebMetadata metaData = null;
            _sWebWithTime[] webs = null;
            _sListWithTime[] lists = null;
            _sFPUrl[] urls = null;
            string webPerm;
            string[] roles;
            string[] userColls;
            // GetWeb fills seven outputs: web metadata, subwebs, lists, URLs, the role permissions
            // XML, one roles XML per role and one user-collection XML per role. The urls array is
            // not written to the response.
            sItem.GetWeb(out metaData, out webs, out lists, out urls, out webPerm, out roles, out userColls);

            XmlDocument xdoc = executeData.OwnerDocument;
            XmlDocumentFragment xmlFrag = xdoc.CreateDocumentFragment();

            XmlElement webNode = xdoc.CreateElement("web");
            executeData.AppendChild(webNode);

            //build MetaData
            XmlElement metaDataNode = xdoc.CreateElement("metaData");
            webNode.AppendChild(metaDataNode);
            metaDataNode.SetAttribute("allowAnonymousAccess", (metaData.AllowAnonymousAccess) ? "1" : "0");
            metaDataNode.SetAttribute("anonymousViewListItems", (metaData.AnonymousViewListItems) ? "1" : "0");
            metaDataNode.SetAttribute("author", metaData.Author);
            // The category fields, noIndex, title and webID are written as empty strings when the
            // service returns null for them. The other string fields are passed through as they
            // are.
            metaDataNode.SetAttribute("categoryBucketID", (metaData.CategoryBucketID != null) ? metaData.CategoryBucketID : "");
            metaDataNode.SetAttribute("categoryId", (metaData.CategoryId != null) ? metaData.CategoryId : "");
            metaDataNode.SetAttribute("categoryIdPath", (metaData.CategoryIdPath != null) ? metaData.CategoryIdPath : "");
            metaDataNode.SetAttribute("categoryName", (metaData.CategoryName != null) ? metaData.CategoryName : "");
            metaDataNode.SetAttribute("description", metaData.Description);
            metaDataNode.SetAttribute("externalSecurity", (metaData.ExternalSecurity) ? "1" : "0");
            metaDataNode.SetAttribute("inheritedSecurity", (metaData.InheritedSecurity) ? "1" : "0");
            metaDataNode.SetAttribute("isBucketWeb", (metaData.IsBucketWeb) ? "1" : "0");
            metaDataNode.SetAttribute("language", metaData.Language.ToString());
            metaDataNode.SetAttribute("lastModified", Time(metaData.LastModified));
            metaDataNode.SetAttribute("lastModifiedForceRecrawl", Time(metaData.LastModifiedForceRecrawl));
            metaDataNode.SetAttribute("noIndex", (metaData.NoIndex != null) ? metaData.NoIndex : "");

            // The web's permissions string is parsed and its root node moved under metaData. The
            // attributes set after this line are added to metaData as well.
            xmlFrag.InnerXml = metaData.Permissions;
            metaDataNode.AppendChild(xmlFrag.FirstChild);

            metaDataNode.SetAttribute("title", (metaData.Title != null) ? metaData.Title : "");
            metaDataNode.SetAttribute("usedInAutocat", (metaData.UsedInAutocat) ? "1" : "0");
            metaDataNode.SetAttribute("validSecurityInfo", (metaData.ValidSecurityInfo) ? "1" : "0");
            metaDataNode.SetAttribute("webID", (metaData.WebID != null) ? metaData.WebID : "");

            //Build Webs With Time
            XmlElement websNode = xdoc.CreateElement("WebsWithTime");
            // WebsWithTime is always appended, and stays empty when webs is null.
            webNode.AppendChild(websNode);

            if (webs != null)
            {
                foreach (_sWebWithTime web in webs)
                {
                    XmlElement wNode = xdoc.CreateElement("WebWithTime");
                    websNode.AppendChild(wNode);
                    wNode.SetAttribute("timeZ", Time(web.LastModified));
                    wNode.SetAttribute("url", web.Url);
                }
            }

            //Build Lists With Time
            XmlElement listsNodeTime = xdoc.CreateElement("ListsWithTime");
            // ListsWithTime is always appended, and stays empty when lists is null.
            webNode.AppendChild(listsNodeTime);

            if (lists != null)
            {
                foreach (_sListWithTime list in lists)
                {
                    XmlElement listNode = xdoc.CreateElement("ListWithTime");
                    listsNodeTime.AppendChild(listNode);
                    listNode.SetAttribute("timeZ", Time(list.LastModified));
                    listNode.SetAttribute("isEmpty", (list.IsEmpty) ? "1" : "0");
                    listNode.SetAttribute("internalName", list.InternalName);
				}
            }

            // The role permissions XML is parsed into the reused fragment. Its root is moved under
            // the web node and then gets per-role children added.
            xmlFrag.InnerXml = webPerm;

            XmlElement WebRoles = (XmlElement)xmlFrag.FirstChild;
            webNode.AppendChild(WebRoles);

            // Role nodes are selected without a prefix, so only un-namespaced Role children of
            // that root are visited.
            XmlNodeList WebRoleNodes = WebRoles.SelectNodes("Role");

            int i = 0;
            foreach (XmlNode node in WebRoleNodes) //foreach Role
            {
                XmlElement WebRole = (XmlElement)node;

                // roles[i] and userColls[i] both belong to the i-th Role node by position. Each
                // Role gets two children, the role XML and then its user collection.
                xmlFrag.InnerXml = roles[i];
                WebRole.AppendChild(xmlFrag.FirstChild);

                //add group users
                xmlFrag.InnerXml = userColls[i];
                WebRole.AppendChild(xmlFrag.FirstChild);

                i++;
            }
        }

        public void QueryListItems_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            // Both query nodes are fetched before data.Read, so a request missing Where or
            // ViewFields fails with EnsureNode's message first.
            XmlNode whereNode = EnsureNode(executeData, "Where");
            XmlNode viewFieldNode = EnsureNode(executeData, "ViewFields");

            QueryListItems_Data data = new QueryListItems_Data();
            data.Read(executeData);

            SiteData svr = new SiteData(target);
            // Where is sent whole, through OuterXml including its own tag, while only the children
            // of ViewFields are sent, through InnerXml.
            string rtn = svr.GetListItems(
                data.list.Value,
                whereNode.OuterXml,
                viewFieldNode.InnerXml,
                (uint)data.rowLimit.IntValue);

            XmlDocument xdoc = executeData.OwnerDocument;
            XmlDocumentFragment xmlFrag = xdoc.CreateDocumentFragment();
            // The service returns XML text. It is parsed in executeData's own document so
            // ImportSharePointElement can pick out its "xml" element.
            xmlFrag.InnerXml = rtn;

            ImportSharePointElement(executeData, xmlFrag, "xml");
        }

        public void GetSiteTemplates_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            GetSiteTemplates_Data data = new GetSiteTemplates_Data();
            data.Read(executeData);

            WebRefs.Sites svr = new WebRefs.Sites(target);

            // executeData itself is passed to GetSiteTemplates. This method adds nothing to it
            // directly.
            svr.GetSiteTemplates(data.lcid.IntValue, executeData);
        }

        public void AddGroup_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            AddGroup_Data data = new AddGroup_Data();
            data.Read(executeData);
            rollbackData = new string[1];

            // The group name is both the add's argument and the whole rollback record that
            // AddGroup_Rollback uses to remove the group again.
            rollbackData[0] = data.groupName.Value;
            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);
            svr.AddGroup(rollbackData[0],
                    data.ownerId.Value,
                    data.ownerType.Value,
                    data.defaultUserLoginName.Value,
                    data.description.Value);
        }

        public void AddGroup_Rollback(XmlElement executeData, ref string[] rollbackData, string target)
        {
            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);
            // Removes the group named by the value AddGroup_Process saved.
            svr.RemoveGroup(rollbackData[0]);
        }

        public void AddRole_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            AddRole_Data data = new AddRole_Data();
            data.Read(executeData);
            rollbackData = new string[1];
            // The role name is the whole rollback record. AddRole_Rollback removes the role by
            // that name.
            rollbackData[0] = data.roleName.Value;
            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);
            svr.AddRole(rollbackData[0], data.description.Value, data.permissionMask.IntValue);
        }

        public void AddRole_Rollback(XmlElement executeData, ref string[] rollbackData, string target)
        {
            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);
            svr.RemoveRole(rollbackData[0]);
        }

        public void AddGroupToRole_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            GroupRole_Data data = new GroupRole_Data();
            data.Read(executeData);

            string role = data.roleName.Value;
            string group = data.groupName.Value;

            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);
            XmlNode groupColl = svr.GetGroupCollectionFromRole(role);
            StringCollectionEx groups = Xmlns.CollectNames("ns:Groups/ns:Group/@Name", groupColl);
            // The group is added only when it is not already among the role's groups. Only then is
            // rollbackData replaced with the role and group names.
            if (groups.IndexOfCI(group) == -1)
            {
                rollbackData = new string[2];
                rollbackData[0] = role;
                rollbackData[1] = group;
                // The names stored in rollbackData are the ones passed to the service, so the
                // rollback undoes exactly this pair.
                svr.AddGroupToRole(rollbackData[0], rollbackData[1]);
            }
        }

        public void AddGroupToRole_Rollback(XmlElement executeData, ref string[] rollbackData, string target)
        {
            // Acts only when rollbackData[0] is not empty, then removes the saved group from the
            // saved role.
            if (rollbackData[0] != String.Empty)
            {
                WebRefs.UserGroup svr = new WebRefs.UserGroup(target);
                svr.RemoveGroupFromRole(rollbackData[0], rollbackData[1]);
            }
        }

        public void AddUsersToGroup_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            UserGroup_Data data = new UserGroup_Data();
            data.Read(executeData);

            // The request's Users node names the logins to add. It is checked for before the
            // service is called.
            XmlNode users = EnsureNode(executeData, "Users");

            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);
            string groupName = data.groupName.Value;

            XmlNode usersCurrent = svr.GetUserCollectionFromGroup(groupName);
            // Current members are gathered as login names from the namespaced Users/User elements
            // the service returns.
            StringCollectionEx currentNames = Xmlns.CollectNames("ns:Users/ns:User/@LoginName", usersCurrent);

            // A clone is filtered instead of the request node, so executeData keeps the full list
            // as sent.
            XmlNode usersNew = users.Clone();
            XmlNodeList usersNewNodes = usersNew.SelectNodes("User");
            foreach (XmlElement nv in usersNewNodes)
            {
                //check here if they exist.. remove the ones that do
                string userLogin = nv.GetAttribute("LoginName");
                // Users who are already members are dropped. Example: request A, B and current
                // members B, C leaves only A to add.
                if (currentNames.IndexOfCI(userLogin) != -1)
                {
                    usersNew.RemoveChild(nv);
                }
            }

            svr.AddUserCollectionToGroup(groupName, usersNew);

            rollbackData = new string[2];
            rollbackData[0] = groupName;
            // The users actually added are stored as XML. Rollback removes just those, leaving
            // members who were already present.
            rollbackData[1] = usersNew.OuterXml;
        }

        public void AddUsersToGroup_Rollback(XmlElement executeData, ref string[] rollbackData, string target)
        {
            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);
            
            XmlDocument xdoc = new XmlDocument();
            // The stored XML is loaded into a new document, and its root element is what gets
            // removed from the group.
            xdoc.LoadXml(rollbackData[1]);
            svr.RemoveUserCollectionFromGroup(rollbackData[0],xdoc.DocumentElement);
            
        }

        public void AddUsersToRole_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            UserRole_Data data = new UserRole_Data();
            data.Read(executeData);
            XmlNode users = EnsureNode(executeData, "Users");

            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);
            string roleName = data.roleName.Value;

            XmlNode usersCurrent = svr.GetUserCollectionFromRole(roleName);
            // Filtering works as in AddUsersToGroup_Process, but against the role's current users.
            StringCollectionEx currentNames = Xmlns.CollectNames("ns:Users/ns:User/@LoginName", usersCurrent);

            XmlNode usersNew = users.Clone();
            XmlNodeList usersNewNodes = usersNew.SelectNodes("User");
            foreach (XmlElement nv in usersNewNodes)
            {
                //check here if they exist.. remove the ones that do
                string userLogin = nv.GetAttribute("LoginName");
                if (currentNames.IndexOfCI(userLogin) != -1)
                {
                    usersNew.RemoveChild(nv);
                }
            }

            // Only users not already in the role are added, and only they are recorded for
            // rollback.
            svr.AddUserCollectionToRole(roleName, usersNew);

            rollbackData = new string[2];
            rollbackData[0] = roleName;
            rollbackData[1] = usersNew.OuterXml;
        }
        public void AddUsersToRole_Rollback(XmlElement executeData, ref string[] rollbackData, string target)
        {
            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);

            XmlDocument xdoc = new XmlDocument();
            xdoc.LoadXml(rollbackData[1]);
            // Removes from the role the users that AddUsersToRole_Process recorded as added.
            svr.RemoveUserCollectionFromRole(rollbackData[0], xdoc.DocumentElement);

        }



        public void GetAllUsersFromWeb_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            UsersFromWeb_Data data = new UsersFromWeb_Data();

            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);
            // Fetches all users of the web with no input and copies the response's ns:Users
            // element into executeData.
            XmlNode rtnNode = svr.GetAllUserCollectionFromWeb();
            ImportSharePointElement(executeData, rtnNode, "Users");
        }

        public void GetGroupInfo_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            GroupInfo_Data data = new GroupInfo_Data();
            // The request's Groups node is the query. It is removed below, after the answer's
            // Groups element has been appended, so executeData ends up holding only the answer.
            XmlNode names = EnsureNode(executeData, "Groups");

            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);


            XmlNode rtnNode = svr.GetGroupCollection(names);
            ImportSharePointElement(executeData, rtnNode, "Groups");

            // Removal has to follow the append. Until then, EnsureNode-style lookups would find
            // the request node first, since it comes earlier in document order.
            executeData.RemoveChild(names);
        }

        public void GetGroupsFromRole_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            GroupsFromRole_Data data = new GroupsFromRole_Data();
            data.Read(executeData);

            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);


            // The read-only lookups from here on all follow one pattern. They call one UserGroup
            // query and copy the named child of the response into executeData, recording no
            // rollback data.
            XmlNode rtnNode = svr.GetGroupCollectionFromRole(data.roleName.Value);
            ImportSharePointElement(executeData, rtnNode, "Groups");
        }

        public void GetGroupsFromSite_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            GroupsFromSite_Data data = new GroupsFromSite_Data();

            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);
            XmlNode rtnNode = svr.GetGroupCollectionFromSite();
            ImportSharePointElement(executeData, rtnNode, "Groups");
        }

        public void GetGroupsFromUser_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            GroupsFromUser_Data data = new GroupsFromUser_Data();
            data.Read(executeData);

            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);
            XmlNode rtnNode = svr.GetGroupCollectionFromUser(data.userLoginName.Value);
            ImportSharePointElement(executeData, rtnNode, "Groups");
        }

        public void GetGroupsFromWeb_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            GroupsFromWeb_Data data = new GroupsFromWeb_Data();

            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);
            XmlNode rtnNode = svr.GetGroupCollectionFromWeb();
            ImportSharePointElement(executeData, rtnNode, "Groups");
        }

        public void GetRolesFromGroup_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            RolesFromGroup_Data data = new RolesFromGroup_Data();
            data.Read(executeData);

            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);
            XmlNode rtnNode = svr.GetRoleCollectionFromGroup(data.groupName.Value);
            ImportSharePointElement(executeData, rtnNode, "Roles");
        }

        public void GetRolesFromUser_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            RolesFromUser_Data data = new RolesFromUser_Data();
            data.Read(executeData);

            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);
            XmlNode rtnNode = svr.GetRoleCollectionFromUser(data.userLoginName.Value);
            ImportSharePointElement(executeData, rtnNode, "Roles");
        }

        public void GetRolesFromWeb_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            RolesFromWeb_Data data = new RolesFromWeb_Data();
            data.Read(executeData);

            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);
            XmlNode rtnNode = svr.GetRoleCollectionFromWeb();
            ImportSharePointElement(executeData, rtnNode, "Roles");
        }

        public void GetRoleInfo_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            RoleInfo_Data data = new RoleInfo_Data();
            // As in GetGroupInfo_Process, the request node is both the query and the node taken
            // out after the answer is appended.
            XmlNode roles = EnsureNode(executeData, "Roles");

            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);


            XmlNode rtnNode = svr.GetRoleCollection(roles);
            ImportSharePointElement(executeData, rtnNode, "Roles");

            executeData.RemoveChild(roles);
        }


        public void GetUserInfo_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            UserInfo_Data data = new UserInfo_Data();


            XmlNode users = EnsureNode(executeData, "Users");

            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);

            // The request's Users node is passed as the query. The response's ns:Users element
            // replaces it in executeData.
            XmlNode rtnNode = svr.GetUserCollection(users);
            ImportSharePointElement(executeData, rtnNode, "Users");

            executeData.RemoveChild(users);
        }

        public void GetUsersFromRole_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            UsersFromRole_Data data = new UsersFromRole_Data();
            data.Read(executeData);

            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);

            XmlNode rtnNode = svr.GetUserCollectionFromRole(data.roleName.Value);
            ImportSharePointElement(executeData, rtnNode, "Users");
        }

        public void GetUsersFromSite_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            UsersFromRole_Data data = new UsersFromRole_Data();

            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);

            XmlNode rtnNode = svr.GetUserCollectionFromSite();
            ImportSharePointElement(executeData, rtnNode, "Users");
        }

        public void GetUsersFromWeb_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            UsersFromWeb_Data data = new UsersFromWeb_Data();

            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);
            XmlNode rtnNode = svr.GetUserCollectionFromWeb();
            ImportSharePointElement(executeData, rtnNode, "Users");
        }

        public void GetUserLoginFromEmail_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            UserLoginFromEmail_Data data = new UserLoginFromEmail_Data();

            XmlNode user = EnsureNode(executeData, "Users");

            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);

            // The request's Users node is the query input to GetUserLoginFromEmail.
            XmlNode rtnNode = svr.GetUserLoginFromEmail(user);

            XmlElement usersNode = executeData.OwnerDocument.CreateElement("Users");
            executeData.AppendChild(usersNode);

            // The response's children are copied as markup into a new un-namespaced Users element
            // instead of importing the response root.
            usersNode.InnerXml = rtnNode.InnerXml;

            // The request's Users node comes first in executeData and is taken out, leaving only
            // the new Users element holding the answer.
            executeData.RemoveChild(user);
        }

        public void RemoveGroup_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            RemoveGroup_Data data = new RemoveGroup_Data();
            data.Read(executeData);

            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);
            // The group is removed without saving its settings, so RemoveGroup_Rollback has
            // nothing to restore.
            svr.RemoveGroup(data.groupName.Value);
        }

        public void RemoveGroup_Rollback(XmlElement executeData, ref string[] rollbackData, string target)
        {
        }

        public void RemoveRole_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            RemoveRole_Data data = new RemoveRole_Data();
            data.Read(executeData);

            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);
            // The role is removed without saving it, so RemoveRole_Rollback is empty.
            svr.RemoveRole(data.roleName.Value);
        }

        public void RemoveRole_Rollback(XmlElement executeData, ref string[] rollbackData, string target)
        {
        }


        public void RemoveGroupFromRole_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            GroupRole_Data data = new GroupRole_Data();
            data.Read(executeData);

            string role = data.roleName.Value;
            string group = data.groupName.Value;

            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);
            XmlNode groupColl = svr.GetGroupCollectionFromRole(role);
            StringCollectionEx groups = Xmlns.CollectNames("ns:Groups/ns:Group/@Name", groupColl);
            // The group is removed only when it currently belongs to the role, and only then is
            // rollbackData set to role and group.
            if (groups.IndexOfCI(group) != -1)
            {
                rollbackData = new string[2];
                rollbackData[0] = role;
                rollbackData[1] = group;
                svr.RemoveGroupFromRole(rollbackData[0], rollbackData[1]);
            }
        }

        public void RemoveGroupFromRole_Rollback(XmlElement executeData, ref string[] rollbackData, string target)
        {
            // Puts the group back into the role when a removal was recorded, that is when
            // rollbackData[0] is not empty.
            if (rollbackData[0] != String.Empty)
            {
                WebRefs.UserGroup svr = new WebRefs.UserGroup(target);
                svr.AddGroupToRole(rollbackData[0], rollbackData[1]);
            }
        }

        public void RemoveUsersFromGroup_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            UserGroup_Data data = new UserGroup_Data();
            data.Read(executeData);

            XmlNode users = EnsureNode(executeData, "Users");

            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);
            string groupName = data.groupName.Value;

            XmlNode usersCurrent = svr.GetUserCollectionFromGroup(groupName);
            StringCollectionEx currentNames = Xmlns.CollectNames("ns:Users/ns:User/@LoginName", usersCurrent);

            XmlNode usersNew = users.Clone();
            XmlNodeList usersNewNodes = usersNew.SelectNodes("User");
            foreach (XmlElement nv in usersNewNodes)
            {
                //check here if they exist.. remove the ones that don't
                string userLogin = nv.GetAttribute("LoginName");
                // The inverse of the add filter: logins that are not current members are dropped.
                // Example: request A, B and members B, C leaves only B to remove.
                if (currentNames.IndexOfCI(userLogin) == -1)
                {
                    usersNew.RemoveChild(nv);
                }
            }

            svr.RemoveUserCollectionFromGroup(groupName, usersNew);

            rollbackData = new string[2];
            rollbackData[0] = groupName;
            // Only the users actually removed are stored, so rollback adds back exactly those.
            rollbackData[1] = usersNew.OuterXml;
        }

        public void RemoveUsersFromGroup_Rollback(XmlElement executeData, ref string[] rollbackData, string target)
        {
            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);
            
            XmlDocument xdoc = new XmlDocument();
            xdoc.LoadXml(rollbackData[1]);
            // Adds back to the group the users RemoveUsersFromGroup_Process recorded as removed.
            svr.AddUserCollectionToGroup(rollbackData[0],xdoc.DocumentElement);
            
        }


        public void RemoveUsersFromRole_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            UserRole_Data data = new UserRole_Data();
            data.Read(executeData);
            XmlNode users = EnsureNode(executeData, "Users");

            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);
            string roleName = data.roleName.Value;

            XmlNode usersCurrent = svr.GetUserCollectionFromRole(roleName);
            StringCollectionEx currentNames = Xmlns.CollectNames("ns:Users/ns:User/@LoginName", usersCurrent);

            XmlNode usersNew = users.Clone();
            XmlNodeList usersNewNodes = usersNew.SelectNodes("User");
            foreach (XmlElement nv in usersNewNodes)
            {
                //check here if they exist.. remove the ones that don't
                string userLogin = nv.GetAttribute("LoginName");
                if (currentNames.IndexOfCI(userLogin) == -1)
                {
                    usersNew.RemoveChild(nv);
                }
            }

            // Only users currently in the role are sent for removal and recorded for rollback.
            svr.RemoveUserCollectionFromRole(roleName, usersNew);

            rollbackData = new string[2];
            rollbackData[0] = roleName;
            rollbackData[1] = usersNew.OuterXml;
        }
        public void RemoveUsersFromRole_Rollback(XmlElement executeData, ref string[] rollbackData, string target)
        {
            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);

            XmlDocument xdoc = new XmlDocument();
            xdoc.LoadXml(rollbackData[1]);
            // Re-adds to the role the users recorded during removal.
            svr.AddUserCollectionToRole(rollbackData[0], xdoc.DocumentElement);

        }


        public void RemoveUsersFromSite_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            RemoveUsersFromSite_Data data = new RemoveUsersFromSite_Data();
            data.Read(executeData);

            XmlNode users = EnsureNode(executeData, "Users");

            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);
            // The request's Users node is sent as it is, with no filtering and no rollback record.
            svr.RemoveUserCollectionFromSite(users);
        }
        /// <summary>
        /// Left empty: RemoveUsersFromSite_Process stores nothing to restore.
        /// </summary>
        public void RemoveUsersFromSite_Rollback(XmlElement executeData, ref string[] rollbackData, string target)
        {

        }

        public void RemoveUserFromWeb_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            RemoveUserFromWeb_Data data = new RemoveUserFromWeb_Data();
            data.Read(executeData);

            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);
            // Removes one login from the web without saving anything, so the matching rollback is
            // empty.
            svr.RemoveUserFromWeb(data.userLoginName.Value);
        }
        public void RemoveUserFromWeb_Rollback(XmlElement executeData, ref string[] rollbackData, string target)
        {

        }

        public void UpdateGroupInfo_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            UpdateGroup_Data data = new UpdateGroup_Data();
            data.Read(executeData);
            // Rollback layout: [0] current group name, [1] new name, [2] owner name, [3] owner
            // type "user" or "group", [4] description.
            rollbackData = new string[5];
            rollbackData[0] = data.groupName.Value;
            rollbackData[1] = data.newGroupName.Value;

            string ownerId = "";
            bool ownerIsUser = false;

            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);
            try
            {
                XmlNode userGroupInfo = svr.GetGroupInfo(rollbackData[0]);
                Xmlns p = new Xmlns(userGroupInfo);
                // Attributes are read from the ns:Group element of the returned info. Any missing
                // piece throws inside this try and is wrapped with the group name and target.
                userGroupInfo = userGroupInfo.SelectSingleNode("ns:Group", p);

                ownerIsUser = userGroupInfo.SelectSingleNode("@OwnerIsUser").InnerXml == "True";
                rollbackData[4] = userGroupInfo.SelectSingleNode("@Description").InnerXml;

                // The service reports the owner as an ID. Rollback needs a name, so the ID is
                // resolved below.
                ownerId = userGroupInfo.SelectSingleNode("@OwnerID").InnerXml;

            }
            catch (Exception ex)
            {
                string msg = string.Format("Failed to get info from group {0} in {1}", rollbackData[0], target);
                throw new Exception(msg, ex);
            }

            // OwnerID alone cannot restore the owner. It is resolved to a login name among the
            // site's users, or to a group name among the site's groups, depending on the owner
            // type.
            if (ownerIsUser)
            {
                rollbackData[3] = "user";

                try
                {
                    XmlNode siteUsers = svr.GetUserCollectionFromSite();
                    Xmlns p = new Xmlns(siteUsers);
                    // Looks up the login of the site user whose ID attribute equals the owner ID,
                    // and stores it as the owner to restore.
                    string path = string.Format("ns:Users/ns:User[@ID='{0}']/@LoginName", ownerId);
                    siteUsers = siteUsers.SelectSingleNode(path, p);
                    rollbackData[2] = siteUsers.InnerXml;
                }
                catch (Exception ex)
                {
                    string msg = string.Format("Failed to get owner user info from group {0} in {1}", rollbackData[0], target);
                    throw new Exception(msg, ex);
                }

            }
            else
            {
                rollbackData[3] = "group";
                try
                {
                    XmlNode siteGroups = svr.GetGroupCollectionFromSite();
                    Xmlns p = new Xmlns(siteGroups);
                    // For a group owner, the site group with that ID supplies the name stored in
                    // rollbackData[2].
                    string path = string.Format("ns:Groups/ns:Group[@ID='{0}']/@Name", ownerId);
                    siteGroups = siteGroups.SelectSingleNode(path, p);
                    rollbackData[2] = siteGroups.InnerXml;
                }
                catch (Exception ex)
                {
                    string msg = string.Format("Failed to get owner user info from group {0} in {1}", rollbackData[0], target);
                    throw new Exception(msg, ex);
                }
            }

            // The update runs only after every rollback value has been gathered. A failure while
            // gathering leaves the group unchanged.
            svr.UpdateGroupInfo(rollbackData[0],
                rollbackData[1],
                data.ownerId.Value,
                data.ownerType.Value,
                data.description.Value);
        }

        public void UpdateGroupInfo_Rollback(XmlElement executeData, ref string[] rollbackData, string target)
        {
            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);
            // Names swap places to undo a rename. Example: if "Sales" was renamed "Team", this
            // renames "Team" back to "Sales", with the saved owner, owner type and description.
            svr.UpdateGroupInfo(rollbackData[1],
                rollbackData[0],
                rollbackData[2],
                rollbackData[3],
                rollbackData[4]);
        }

        public void UpdateRoleInfo_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            UpdateRole_Data data = new UpdateRole_Data();
            data.Read(executeData);
            // Rollback layout: [0] current role name, [1] new name, [2] old description, [3] old
            // permission mask as text.
            rollbackData = new string[4];

            rollbackData[0] = data.roleName.Value;
            rollbackData[1] = data.newRoleName.Value;

            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);
            try
            {

                XmlNode userRoleInfo = svr.GetRoleInfo(rollbackData[0]);
                Xmlns p = new Xmlns(userRoleInfo);

                // The role's description is picked out of the returned info by matching its Name
                // attribute against the current role name.
                string sPath = string.Format("ns:Role[@Name='{0}']/@Description", rollbackData[0]);
                userRoleInfo = userRoleInfo.SelectSingleNode(sPath, p);
                rollbackData[2] = userRoleInfo.InnerXml;
            }
            catch (Exception ex)
            {
                string msg = string.Format("Failed to get permissions mask from role {0} in {1}", rollbackData[0], target);
                throw new Exception(msg, ex);
            }

            try
            {
                Permissions svr2 = new Permissions(target);
                // The old mask is not in the role info. It is read from the web's permission entry
                // whose RoleName matches.
                XmlNode perms = svr2.GetPermissionCollection(target, Provider.Web);
                Xmlns p = new Xmlns(perms);
                string sPath = string.Format("ns:Permissions/ns:Permission[@RoleName='{0}']/@Mask", rollbackData[0]);
                perms = perms.SelectSingleNode(sPath, p);
                rollbackData[3] = perms.InnerXml;
            }
            catch (Exception ex)
            {
                string msg = string.Format("Failed to get permissions mask from role {0} in {1}", rollbackData[0], target);
                throw new Exception(msg, ex);
            }


            // The role is updated only after both old values have been saved.
            svr.UpdateRoleInfo(rollbackData[0], rollbackData[1], data.description.Value, data.permissionMask.IntValue);
        }

        public void UpdateRoleInfo_Rollback(XmlElement executeData, ref string[] rollbackData, string target)
        {
            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);

            // Names are swapped to undo a rename. Convert.ToInt32 turns the saved mask text back
            // into the int UpdateRoleInfo takes.
            svr.UpdateRoleInfo(rollbackData[1], rollbackData[0],
                                rollbackData[2],
                                Convert.ToInt32(rollbackData[3]));
        }

        public void UpdateUserInfo_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            UpdateUser_Data data = new UpdateUser_Data();
            data.Read(executeData);
            // Rollback layout: [0] login, [1] old name, [2] old email, [3] old notes. The login
            // itself is never changed.
            rollbackData = new string[4];

            rollbackData[0] = data.loginName.Value;

            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);
            XmlElement userInfoXml = (XmlElement)svr.GetUserInfo(rollbackData[0]);

            Xmlns p = new Xmlns(userInfoXml);
            try
            {
                XmlNode userInfo = userInfoXml.SelectSingleNode("ns:User", p);
                // The old values come from attributes of the ns:User element. A missing attribute
                // makes this throw, and the error is wrapped with the login and target before any
                // update.
                rollbackData[1] = userInfo.SelectSingleNode("@Name", p).InnerText;
                rollbackData[2] = userInfo.SelectSingleNode("@Email", p).InnerText;
                rollbackData[3] = userInfo.SelectSingleNode("@Notes", p).InnerText;
            }
            catch (Exception ex)
            {
                string msg = string.Format("Failed to get old user info from user {0} in {1}", rollbackData[0], target);
                throw new Exception(msg, ex);
            }

            // The login name is the key; only name, email and notes are replaced.
            svr.UpdateUserInfo(rollbackData[0], data.name.Value, data.email.Value, data.notes.Value);
        }
        public void UpdateUserInfo_Rollback(XmlElement executeData, ref string[] rollbackData, string target)
        {
            WebRefs.UserGroup svr = new WebRefs.UserGroup(target);
            // Writes back the name, email and notes saved before the update.
            svr.UpdateUserInfo(rollbackData[0], rollbackData[1], rollbackData[2], rollbackData[3]);
        }

        public void GetAllSubWebs_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            Webs_Data data = new Webs_Data();

            Webs svr = new Webs(target);
            // These three Webs lookups take no input. Each imports the whole response node, not a
            // chosen child, and appends it to executeData.
            XmlNode rtnNode = svr.GetAllSubWebCollection();

            XmlNode newNode = executeData.OwnerDocument.ImportNode(rtnNode, true);
            executeData.AppendChild(newNode);
        }

        public void GetListTemplates_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            Webs_Data data = new Webs_Data();

            Webs svr = new Webs(target);
            XmlNode rtnNode = svr.GetListTemplates();

            XmlNode newNode = executeData.OwnerDocument.ImportNode(rtnNode, true);
            executeData.AppendChild(newNode);
        }

        public void GetWebs_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            Webs_Data data = new Webs_Data();

            Webs svr = new Webs(target);
            XmlNode rtnNode = svr.GetWebCollection();

            XmlNode newNode = executeData.OwnerDocument.ImportNode(rtnNode, true);
            executeData.AppendChild(newNode);
        }


        public void WebUrlFromPageUrl_Process(XmlElement executeData, ref string[] rollbackData, string target)
        {
            WebUrlFromPageUrl_Data data = new WebUrlFromPageUrl_Data();
            data.Read(executeData);

            WebRefs.Webs svr = new Webs(target);
            // The web URL found for the page is written into the request's siteUrl value through
            // data.Write.
            string rtn = svr.WebUrlFromPageUrl(data.pageUrl.Value);
            data.siteUrl.Value = rtn;
            data.Write(executeData);
        }

        #endregion

        #region IMpfLocalProxy Members

        /// <summary>
        /// The request's executeData is changed in place inside doc, and doc is then saved over
        /// strXML. Callers get the results in the same string they passed in.
        /// </summary>
        void IMpfLocalProxy.ProcessRequest(ref string strXML, ref string[] rollbackData, string target)
        {

            XmlDocument doc = new XmlDocument();
            StringReader reader = new StringReader(strXML);
            doc.Load(reader);
            XmlElement element = doc.DocumentElement;
            
            XmlElement executeDataNode = element.SelectSingleNode("executeData") as XmlElement;
            // A request without this attribute fails at procedureAttrib.Value, before any service
            // call.
            XmlAttribute procedureAttrib = element.SelectSingleNode("context/executeContext/@procedure") as XmlAttribute;
            String procedureName = procedureAttrib.Value;


            // Procedure names are matched exactly and are case-sensitive. Each name maps to the
            // _Process method of the same name.
            switch (procedureName)
            {
                case "CreateSite":
                {
                    CreateSite_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "DeleteSite":
                {
                    DeleteSite_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "GetLanguages":
                {
                    GetLanguages_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "RefreshConfigCache":
                {
                    RefreshConfigCache_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "GetPermissions":
                {
                    GetPermissions_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "SetListPermissions":
                {
                    SetListPermissions_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "UpdateWebPermissions":
                {
                    UpdateWebPermissions_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "EnumerateFolder":
                {
                    EnumerateFolder_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "GetAttachments":
                {
                    GetAttachments_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "GetList":
                {
                    GetList_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "GetLists":
                {
                    GetLists_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "GetSite":
                {
                    GetSite_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "GetSiteAndWeb":
                {
                    GetSiteAndWeb_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "GetWeb":
                {
                    GetWeb_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "QueryListItems":
                {
                    QueryListItems_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "GetSiteTemplates":
                {
                    GetSiteTemplates_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "AddGroup":
                {
                    AddGroup_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "AddRole":
                {
                    AddRole_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "AddGroupToRole":
                {
                    AddGroupToRole_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "AddUsersToGroup":
                {
                    AddUsersToGroup_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "AddUsersToRole":
                {
                    AddUsersToRole_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "GetAllUsersFromWeb":
                {
                    GetAllUsersFromWeb_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "GetGroupInfo":
                {
                    GetGroupInfo_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "GetGroupsFromRole":
                {
                    GetGroupsFromRole_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "GetGroupsFromSite":
                {
                    GetGroupsFromSite_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "GetGroupsFromUser":
                {
                    GetGroupsFromUser_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "GetGroupsFromWeb":
                {
                    GetGroupsFromWeb_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "GetRolesFromGroup":
                {
                    GetRolesFromGroup_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "GetRolesFromUser":
                {
                    GetRolesFromUser_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "GetRolesFromWeb":
                {
                    GetRolesFromWeb_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "GetRoleInfo":
                {
                    GetRoleInfo_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "GetUserInfo":
                {
                    GetUserInfo_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "GetUsersFromRole":
                {
                    GetUsersFromRole_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "GetUsersFromSite":
                {
                    GetUsersFromSite_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "GetUsersFromWeb":
                {
                    GetUsersFromWeb_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "GetUserLoginFromEmail":
                {
                    GetUserLoginFromEmail_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "RemoveGroup":
                {
                    RemoveGroup_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "RemoveRole":
                {
                    RemoveRole_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "RemoveGroupFromRole":
                {
                    RemoveGroupFromRole_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "RemoveUsersFromGroup":
                {
                    RemoveUsersFromGroup_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "RemoveUsersFromRole":
                {
                    RemoveUsersFromRole_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "RemoveUsersFromSite":
                {
                    RemoveUsersFromSite_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "RemoveUserFromWeb":
                {
                    RemoveUserFromWeb_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "UpdateGroupInfo":
                {
                    UpdateGroupInfo_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "UpdateRoleInfo":
                {
                    UpdateRoleInfo_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "UpdateUserInfo":
                {
                    UpdateUserInfo_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "GetAllSubWebs":
                {
                    GetAllSubWebs_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "GetListTemplates":
                {
                    GetListTemplates_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "GetWebs":
                {
                    GetWebs_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "WebUrlFromPageUrl":
                {
                    WebUrlFromPageUrl_Process(executeDataNode, ref rollbackData, target);
                    break;
                }
                default:
                {
                    // Any name not listed throws, and strXML is then left as the caller passed it.
                    throw new Exception(procedureName + "_Process not implemented");
                }
            }

            // Saving the whole document returns the full request, now carrying the appended
            // results, not just executeData.
            StringWriter stringWriter = new StringWriter();
            doc.Save(stringWriter);
            strXML = stringWriter.ToString();
        }

        void IMpfLocalProxy.PrepareRequest(ref string strXML, ref string[] rollbackData, string target)
        {

            XmlDocument doc = new XmlDocument();
            StringReader reader = new StringReader(strXML);
            doc.Load(reader);
            XmlElement element = doc.DocumentElement;
            XmlElement executeDataNode = element.SelectSingleNode("executeData") as XmlElement;
            XmlAttribute procedureAttrib = element.SelectSingleNode("context/executeContext/@procedure") as XmlAttribute;
            String procedureName = procedureAttrib.Value;

            // Every request ends here with an exception naming the procedure. The parsing above
            // only supplies the name for the message.
            throw new Exception(procedureName + "_Prepare not implemented");
        }

        void IMpfLocalProxy.CommitRequest(ref string strXML, ref string[] rollbackData, string target)
        {

            XmlDocument doc = new XmlDocument();
            StringReader reader = new StringReader(strXML);
            doc.Load(reader);
            XmlElement element = doc.DocumentElement;
            XmlElement executeDataNode = element.SelectSingleNode("executeData") as XmlElement;
            XmlAttribute procedureAttrib = element.SelectSingleNode("context/executeContext/@procedure") as XmlAttribute;
            String procedureName = procedureAttrib.Value;

            // Commit likewise always throws after reading the procedure name.
            throw new Exception(procedureName + "_Commit not implemented");
        }

        void IMpfLocalProxy.RollbackRequest(ref string strXML, ref string[] rollbackData, string target)
        {

            XmlDocument doc = new XmlDocument();
            StringReader reader = new StringReader(strXML);
            doc.Load(reader);
            XmlElement element = doc.DocumentElement;
            XmlElement executeDataNode = element.SelectSingleNode("executeData") as XmlElement;
            XmlAttribute procedureAttrib = element.SelectSingleNode("context/executeContext/@procedure") as XmlAttribute;
            String procedureName = procedureAttrib.Value;


            // Only procedures that can change state are listed. Read-only procedures such as
            // GetWeb fall to the default and throw.
            switch (procedureName)
            {
                case "CreateSite":
                {
                    CreateSite_Rollback(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "DeleteSite":
                {
                    DeleteSite_Rollback(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "RefreshConfigCache":
                {
                    RefreshConfigCache_Rollback(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "SetListPermissions":
                {
                    SetListPermissions_Rollback(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "UpdateWebPermissions":
                {
                    UpdateWebPermissions_Rollback(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "AddGroup":
                {
                    AddGroup_Rollback(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "AddRole":
                {
                    AddRole_Rollback(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "AddGroupToRole":
                {
                    AddGroupToRole_Rollback(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "AddUsersToGroup":
                {
                    AddUsersToGroup_Rollback(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "AddUsersToRole":
                {
                    AddUsersToRole_Rollback(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "RemoveGroup":
                {
                    RemoveGroup_Rollback(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "RemoveRole":
                {
                    RemoveRole_Rollback(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "RemoveGroupFromRole":
                {
                    RemoveGroupFromRole_Rollback(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "RemoveUsersFromGroup":
                {
                    RemoveUsersFromGroup_Rollback(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "RemoveUsersFromRole":
                {
                    RemoveUsersFromRole_Rollback(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "RemoveUsersFromSite":
                {
                    RemoveUsersFromSite_Rollback(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "RemoveUserFromWeb":
                {
                    RemoveUserFromWeb_Rollback(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "UpdateGroupInfo":
                {
                    UpdateGroupInfo_Rollback(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "UpdateRoleInfo":
                {
                    UpdateRoleInfo_Rollback(executeDataNode, ref rollbackData, target);
                    break;
                }
                case "UpdateUserInfo":
                {
                    UpdateUserInfo_Rollback(executeDataNode, ref rollbackData, target);
                    break;
                }
                default:
                {
                    // An unlisted procedure throws before the document is saved, so strXML stays
                    // unchanged.
                    throw new Exception(procedureName + "_Rollback not implemented");
                }
            }

            // Rollback methods do not change executeData, so the document saved here matches the
            // request that was parsed.
            StringWriter stringWriter = new StringWriter();
            doc.Save(stringWriter);
            strXML = stringWriter.ToString();
        }

        #endregion
    }
}
