// Stand-in of SharePoint's web services UserGroup and Permissions, over the XML store: the site's
// users and cross-site groups, the web's roles, and the per-web and per-list permissions.
using System;
using System.Collections.Generic;
using System.Web.Services;
using System.Xml;

namespace SharePointStandIn
{
    internal static class Members
    {
        public static XmlElement Site { get { return Store.SiteOf(Store.Web); } }

        public static XmlElement Need(XmlElement parent, string tag, string attr, string value, string what)
        {
            XmlElement e = Store.Find(parent, tag, attr, value);
            if (e == null) throw Store.Error(what + " \"" + value + "\" cannot be found.");
            return e;
        }

        public static XmlElement User(string login) { return Need(Site, "User", "LoginName", login, "User"); }
        public static XmlElement Group(string name) { return Need(Site, "Group", "Name", name, "Group"); }
        public static XmlElement Role(string name) { return Need(Store.Web, "Role", "Name", name, "Role"); }

        public static bool Has(XmlElement holder, string id) { return Store.Find(holder, "Member", "ID", id) != null; }

        public static void Add(XmlElement holder, XmlElement member)
        {
            string id = member.GetAttribute("ID");
            if (!Has(holder, id)) holder.AppendChild(holder.OwnerDocument.CreateElement("Member")).Attributes.Append(holder.OwnerDocument.CreateAttribute("ID")).Value = id;
        }

        public static void Remove(XmlElement holder, XmlElement member)
        {
            foreach (XmlElement m in Store.All(holder, "Member", false, "ID", member.GetAttribute("ID"))) holder.RemoveChild(m);
        }

        // Drops a member from every group, role and permission of the site (or of one web).
        public static void Forget(XmlElement scope, XmlElement member)
        {
            string id = member.GetAttribute("ID");
            foreach (string tag in new string[] { "Member", "Permission" })
                foreach (XmlElement m in Store.All(scope, tag, true, tag == "Member" ? "ID" : "MemberID", id)) m.ParentNode.RemoveChild(m);
        }

        // The elements named tag anywhere in a request's XML, e.g. each <User LoginName=".."/> of <Users>.
        public static List<XmlElement> Items(XmlNode xml, string tag)
        {
            List<XmlElement> l = new List<XmlElement>();
            if (xml is XmlElement e) foreach (XmlNode n in e.SelectNodes("descendant-or-self::*[local-name()='" + tag + "']")) l.Add((XmlElement)n);
            return l;
        }

        // <method xmlns="..."><name><tag .../>...</name></method>, or the items straight under method when name is null.
        public static XmlElement Answer(string method, string name, IEnumerable<XmlElement> items)
        {
            XmlElement r = Store.Result(method), c = r;
            if (name != null) c = (XmlElement)r.AppendChild(r.OwnerDocument.CreateElement(name, Store.NS));
            HashSet<string> seen = new HashSet<string>();
            foreach (XmlElement e in items)
                if (seen.Add(e.GetAttribute("ID"))) Store.Copy(c, e);
            return r;
        }

        // The users or groups that are members of holder.
        public static List<XmlElement> Of(XmlElement holder, string tag)
        {
            List<XmlElement> l = new List<XmlElement>();
            XmlElement site = Site;
            foreach (XmlElement m in Store.All(holder, "Member"))
            {
                XmlElement e = Store.Find(site, tag, "ID", m.GetAttribute("ID"));
                if (e != null) l.Add(e);
            }
            return l;
        }

        // The roles or groups (in holders) that have member.
        public static List<XmlElement> Holding(List<XmlElement> holders, XmlElement member)
        {
            return holders.FindAll(h => Has(h, member.GetAttribute("ID")));
        }

        public static XmlElement Owner(string identifier, string type)
        {
            return Store.Same(type, "group") ? Group(identifier) : User(identifier);
        }
    }

    /// <summary>
    /// Every method here acts for any caller, with no check of rights, unlike SharePoint, whose
    /// UserGroup service refuses a caller who lacks the right to manage the site's users, groups
    /// and roles.
    /// </summary>
    [WebService(Namespace = Store.NS)]
    public class UserGroup : WebService
    {
        private static void Done() { Store.Save(); }

        private static void SetGroup(XmlElement g, string name, string ownerIdentifier, string ownerType, string description)
        {
            XmlElement other = Store.Find(Members.Site, "Group", "Name", name);
            if (other != null && other != g) throw Store.Error("The group name \"" + name + "\" is already in use.");
            XmlElement owner = Members.Owner(ownerIdentifier, ownerType);
            g.SetAttribute("Name", name);
            g.SetAttribute("Description", description);
            g.SetAttribute("OwnerID", owner.GetAttribute("ID"));
            g.SetAttribute("OwnerIsUser", owner.Name == "User" ? "True" : "False");
        }

        [WebMethod]
        public void AddGroup(string groupName, string ownerIdentifier, string ownerType, string defaultUserLoginName, string description)
        {
            lock (Store.Lock)
            {
                XmlElement site = Members.Site, user = Members.User(defaultUserLoginName);
                XmlElement g = Store.Doc.CreateElement("Group");
                g.SetAttribute("ID", Store.NextId(site).ToString());
                SetGroup(g, groupName, ownerIdentifier, ownerType, description);
                site.InsertBefore(g, Store.Find(site, "Web", null, null));
                Members.Add(g, user);
                Done();
            }
        }

        [WebMethod]
        public void RemoveGroup(string groupName) { lock (Store.Lock) Drop(Members.Site, Members.Group(groupName)); }

        [WebMethod]
        public void UpdateGroupInfo(string oldGroupName, string groupName, string ownerIdentifier, string ownerType, string description)
        {
            lock (Store.Lock) { SetGroup(Members.Group(oldGroupName), groupName, ownerIdentifier, ownerType, description); Done(); }
        }

        private static void SetRole(XmlElement r, string name, string description, int permissionMask)
        {
            XmlElement other = Store.Find(Store.Web, "Role", "Name", name);
            if (other != null && other != r) throw Store.Error("The role name \"" + name + "\" is already in use.");
            r.SetAttribute("Name", name);
            r.SetAttribute("Description", description);
            r.SetAttribute("Mask", permissionMask.ToString());
        }

        // Removes a group or role and every membership and permission it had.
        private static void Drop(XmlElement scope, XmlElement e)
        {
            Members.Forget(scope, e);
            e.ParentNode.RemoveChild(e);
            Done();
        }

        [WebMethod]
        public void AddRole(string roleName, string description, int permissionMask)
        {
            lock (Store.Lock)
            {
                XmlElement r = Store.Doc.CreateElement("Role");
                r.SetAttribute("ID", Store.NextId(Members.Site).ToString());
                SetRole(r, roleName, description, permissionMask);
                Store.Web.InsertBefore(r, Store.Web.FirstChild);
                Done();
            }
        }

        [WebMethod]
        public void RemoveRole(string roleName) { lock (Store.Lock) Drop(Store.Web, Members.Role(roleName)); }

        [WebMethod]
        public void UpdateRoleInfo(string oldRoleName, string roleName, string description, int permissionMask)
        {
            lock (Store.Lock) { SetRole(Members.Role(oldRoleName), roleName, description, permissionMask); Done(); }
        }

        [WebMethod]
        public void AddGroupToRole(string roleName, string groupName)
        {
            lock (Store.Lock) { Members.Add(Members.Role(roleName), Members.Group(groupName)); Done(); }
        }

        [WebMethod]
        public void RemoveGroupFromRole(string roleName, string groupName)
        {
            lock (Store.Lock) { Members.Remove(Members.Role(roleName), Members.Group(groupName)); Done(); }
        }

        // Users of <Users><User LoginName Name Email Notes/></Users>, added to the site when new.
        private static void AddUsers(XmlElement holder, XmlNode usersInfoXml)
        {
            XmlElement site = Members.Site;
            foreach (XmlElement u in Members.Items(usersInfoXml, "User"))
            {
                XmlElement user = Store.Find(site, "User", "LoginName", u.GetAttribute("LoginName"));
                if (user == null)
                {
                    user = Store.Doc.CreateElement("User");
                    user.SetAttribute("ID", Store.NextId(site).ToString());
                    foreach (string a in new string[] { "LoginName", "Name", "Email", "Notes" }) user.SetAttribute(a, u.GetAttribute(a));
                    site.InsertBefore(user, site.FirstChild);
                }
                Members.Add(holder, user);
            }
            Done();
        }

        private static void RemoveUsers(XmlElement holder, XmlNode userLoginNamesXml)
        {
            foreach (XmlElement u in Members.Items(userLoginNamesXml, "User")) Members.Remove(holder, Members.User(u.GetAttribute("LoginName")));
            Done();
        }

        [WebMethod]
        public void AddUserCollectionToGroup(string groupName, XmlNode usersInfoXml) { lock (Store.Lock) AddUsers(Members.Group(groupName), usersInfoXml); }

        [WebMethod]
        public void RemoveUserCollectionFromGroup(string groupName, XmlNode userLoginNamesXml) { lock (Store.Lock) RemoveUsers(Members.Group(groupName), userLoginNamesXml); }

        [WebMethod]
        public void AddUserCollectionToRole(string roleName, XmlNode usersInfoXml) { lock (Store.Lock) AddUsers(Members.Role(roleName), usersInfoXml); }

        [WebMethod]
        public void RemoveUserCollectionFromRole(string roleName, XmlNode userLoginNamesXml) { lock (Store.Lock) RemoveUsers(Members.Role(roleName), userLoginNamesXml); }

        [WebMethod]
        public void RemoveUserCollectionFromSite(XmlNode userLoginNamesXml)
        {
            lock (Store.Lock)
            {
                foreach (XmlElement u in Members.Items(userLoginNamesXml, "User"))
                {
                    XmlElement user = Members.User(u.GetAttribute("LoginName"));
                    Members.Forget(Members.Site, user);
                    user.ParentNode.RemoveChild(user);
                }
                Done();
            }
        }

        [WebMethod]
        public void RemoveUserFromWeb(string userLoginName)
        {
            lock (Store.Lock) { Members.Forget(Store.Web, Members.User(userLoginName)); Done(); }
        }

        [WebMethod]
        public void UpdateUserInfo(string userLoginName, string userName, string userEmail, string userNotes)
        {
            lock (Store.Lock)
            {
                XmlElement u = Members.User(userLoginName);
                u.SetAttribute("Name", userName);
                u.SetAttribute("Email", userEmail);
                u.SetAttribute("Notes", userNotes);
                Done();
            }
        }

        private static List<XmlElement> Roles { get { return Store.All(Store.Web, "Role"); } }
        private static List<XmlElement> Groups { get { return Store.All(Members.Site, "Group"); } }

        private static List<XmlElement> WebMembers(string tag)
        {
            List<XmlElement> l = new List<XmlElement>();
            foreach (XmlElement r in Roles) l.AddRange(Members.Of(r, tag));
            return l;
        }

        [WebMethod]
        public XmlNode GetAllUserCollectionFromWeb()
        {
            lock (Store.Lock)
            {
                List<XmlElement> l = WebMembers("User");
                foreach (XmlElement g in WebMembers("Group")) l.AddRange(Members.Of(g, "User"));
                return Members.Answer("GetAllUserCollectionFromWeb", "Users", l);
            }
        }

        [WebMethod]
        public XmlNode GetUserCollectionFromWeb() { lock (Store.Lock) return Members.Answer("GetUserCollectionFromWeb", "Users", WebMembers("User")); }

        [WebMethod]
        public XmlNode GetUserCollectionFromSite() { lock (Store.Lock) return Members.Answer("GetUserCollectionFromSite", "Users", Store.All(Members.Site, "User")); }

        [WebMethod]
        public XmlNode GetUserCollectionFromGroup(string groupName) { lock (Store.Lock) return Members.Answer("GetUserCollectionFromGroup", "Users", Members.Of(Members.Group(groupName), "User")); }

        [WebMethod]
        public XmlNode GetUserCollectionFromRole(string roleName) { lock (Store.Lock) return Members.Answer("GetUserCollectionFromRole", "Users", Members.Of(Members.Role(roleName), "User")); }

        [WebMethod]
        public XmlNode GetGroupCollectionFromWeb() { lock (Store.Lock) return Members.Answer("GetGroupCollectionFromWeb", "Groups", WebMembers("Group")); }

        [WebMethod]
        public XmlNode GetGroupCollectionFromSite() { lock (Store.Lock) return Members.Answer("GetGroupCollectionFromSite", "Groups", Groups); }

        [WebMethod]
        public XmlNode GetGroupCollectionFromRole(string roleName) { lock (Store.Lock) return Members.Answer("GetGroupCollectionFromRole", "Groups", Members.Of(Members.Role(roleName), "Group")); }

        [WebMethod]
        public XmlNode GetGroupCollectionFromUser(string userLoginName) { lock (Store.Lock) return Members.Answer("GetGroupCollectionFromUser", "Groups", Members.Holding(Groups, Members.User(userLoginName))); }

        [WebMethod]
        public XmlNode GetRoleCollectionFromWeb() { lock (Store.Lock) return Members.Answer("GetRoleCollectionFromWeb", "Roles", Roles); }

        [WebMethod]
        public XmlNode GetRoleCollectionFromGroup(string groupName) { lock (Store.Lock) return Members.Answer("GetRoleCollectionFromGroup", "Roles", Members.Holding(Roles, Members.Group(groupName))); }

        [WebMethod]
        public XmlNode GetRoleCollectionFromUser(string userLoginName) { lock (Store.Lock) return Members.Answer("GetRoleCollectionFromUser", "Roles", Members.Holding(Roles, Members.User(userLoginName))); }

        [WebMethod]
        public XmlNode GetGroupInfo(string groupName) { lock (Store.Lock) return Members.Answer("GetGroupInfo", null, new[] { Members.Group(groupName) }); }

        [WebMethod]
        public XmlNode GetRoleInfo(string roleName) { lock (Store.Lock) return Members.Answer("GetRoleInfo", null, new[] { Members.Role(roleName) }); }

        [WebMethod]
        public XmlNode GetUserInfo(string userLoginName) { lock (Store.Lock) return Members.Answer("GetUserInfo", null, new[] { Members.User(userLoginName) }); }

        // <Groups><Group GroupName=".."/></Groups>, <Roles><Role RoleName=".."/></Roles>, <Users><User LoginName=".."/></Users>
        [WebMethod]
        public XmlNode GetGroupCollection(XmlNode groupNamesXml)
        {
            lock (Store.Lock) return Members.Answer("GetGroupCollection", "Groups", Members.Items(groupNamesXml, "Group").ConvertAll(g => Members.Group(g.GetAttribute("GroupName"))));
        }

        [WebMethod]
        public XmlNode GetRoleCollection(XmlNode roleNamesXml)
        {
            lock (Store.Lock) return Members.Answer("GetRoleCollection", "Roles", Members.Items(roleNamesXml, "Role").ConvertAll(r => Members.Role(r.GetAttribute("RoleName"))));
        }

        [WebMethod]
        public XmlNode GetUserCollection(XmlNode userLoginNamesXml)
        {
            lock (Store.Lock) return Members.Answer("GetUserCollection", "Users", Members.Items(userLoginNamesXml, "User").ConvertAll(u => Members.User(u.GetAttribute("LoginName"))));
        }

        // <Users><User Email=".."/></Users> answered with <User Login Email DisplayName/> for each known address.
        [WebMethod]
        public XmlNode GetUserLoginFromEmail(XmlNode emailXml)
        {
            lock (Store.Lock)
            {
                XmlElement r = Store.Result("GetUserLoginFromEmail");
                foreach (XmlElement u in Members.Items(emailXml, "User"))
                {
                    XmlElement user = Members.Need(Members.Site, "User", "Email", u.GetAttribute("Email"), "The e-mail address");
                    XmlElement e = (XmlElement)r.AppendChild(r.OwnerDocument.CreateElement("User", Store.NS));
                    e.SetAttribute("Login", user.GetAttribute("LoginName"));
                    e.SetAttribute("Email", user.GetAttribute("Email"));
                    e.SetAttribute("DisplayName", user.GetAttribute("Name"));
                }
                return r;
            }
        }
    }

    /// <summary>
    /// As in UserGroup, no caller's rights are checked here, whereas SharePoint's Permissions
    /// service refuses a caller who may not manage the permissions of the web or list.
    /// </summary>
    [WebService(Namespace = Store.NS)]
    public class Permissions : WebService
    {
        // The web (objectName is its URL) or the current web's list (objectName is its title or ID).
        private static XmlElement Holder(string objectName, string objectType)
        {
            XmlElement web = Store.Same(objectType, "Web") ? Store.Find(Store.Doc, "Web", "Url", Store.PathOf(objectName), true) : Store.Web;
            if (web == null) throw Store.Error("Web \"" + objectName + "\" cannot be found.");
            if (Store.Same(objectType, "Web")) return web;
            XmlElement l = Store.Find(web, "List", "Title", objectName) ?? Store.Find(web, "List", "ID", objectName);
            if (l == null) throw Store.Error("List \"" + objectName + "\" cannot be found.");
            return l;
        }

        private static XmlElement WebOf(XmlElement holder) { return holder.Name == "Web" ? holder : (XmlElement)holder.ParentNode; }

        private static XmlElement Member(XmlElement holder, string name, string type)
        {
            switch (type.ToLowerInvariant())
            {
                case "user": return Members.User(name);
                case "group": return Members.Group(name);
                case "role": return Members.Need(WebOf(holder), "Role", "Name", name, "Role");
            }
            throw Store.Error("The permission type \"" + type + "\" is not valid.");
        }

        [WebMethod]
        public XmlNode GetPermissionCollection(string objectName, string objectType)
        {
            lock (Store.Lock)
            {
                XmlElement holder = Holder(objectName, objectType), site = Store.SiteOf(WebOf(holder));
                XmlElement r = Store.Result("GetPermissionCollection");
                XmlElement perms = (XmlElement)r.AppendChild(r.OwnerDocument.CreateElement("Permissions", Store.NS));
                List<KeyValuePair<string, string>> entries = new List<KeyValuePair<string, string>>();
                foreach (XmlElement p in Store.All(holder, "Permission")) entries.Add(new KeyValuePair<string, string>(p.GetAttribute("MemberID"), p.GetAttribute("Mask")));
                if (holder.Name == "Web")
                    foreach (XmlElement role in Store.All(holder, "Role")) entries.Add(new KeyValuePair<string, string>(role.GetAttribute("ID"), role.GetAttribute("Mask")));
                foreach (KeyValuePair<string, string> en in entries)
                {
                    XmlElement m = Store.Find(site, "User", "ID", en.Key) ?? Store.Find(site, "Group", "ID", en.Key) ?? Store.Find(WebOf(holder), "Role", "ID", en.Key);
                    if (m == null) continue;
                    XmlElement p = (XmlElement)perms.AppendChild(r.OwnerDocument.CreateElement("Permission", Store.NS));
                    p.SetAttribute("MemberID", en.Key);
                    p.SetAttribute("Mask", en.Value);
                    p.SetAttribute("MemberIsUser", m.Name == "User" ? "True" : "False");
                    p.SetAttribute("MemberGlobal", m.Name == "Group" ? "True" : "False");
                    p.SetAttribute(m.Name == "User" ? "UserLogin" : m.Name == "Group" ? "GroupName" : "RoleName", m.GetAttribute(m.Name == "User" ? "LoginName" : "Name"));
                }
                return r;
            }
        }

        // <Permissions><Users><User LoginName PermissionMask/></Users><Groups><Group GroupName PermissionMask/></Groups>
        // <Roles><Role RoleName PermissionMask/></Roles></Permissions>: each member's mask is set (a web's roles carry their own).
        [WebMethod]
        public void AddPermissionCollection(string objectName, string objectType, XmlNode permissionsInfoXml)
        {
            lock (Store.Lock)
            {
                XmlElement holder = Holder(objectName, objectType);
                foreach (string[] k in new[] { new[] { "User", "LoginName" }, new[] { "Group", "GroupName" }, new[] { "Role", "RoleName" } })
                    foreach (XmlElement e in Members.Items(permissionsInfoXml, k[0]))
                    {
                        XmlElement m = Member(holder, e.GetAttribute(k[1]), k[0]);
                        string mask = e.GetAttribute("PermissionMask");
                        if (holder.Name == "Web" && m.Name == "Role") { m.SetAttribute("Mask", mask); continue; }
                        XmlElement p = Store.Find(holder, "Permission", "MemberID", m.GetAttribute("ID"));
                        if (p == null)
                        {
                            p = (XmlElement)holder.InsertBefore(Store.Doc.CreateElement("Permission"), Store.Find(holder, "Folder", null, null) ?? Store.Find(holder, "Web", null, null));
                            p.SetAttribute("MemberID", m.GetAttribute("ID"));
                        }
                        p.SetAttribute("Mask", mask);
                    }
                Store.Save();
            }
        }

        [WebMethod]
        public void RemovePermission(string objectName, string objectType, string permissionIdentifier, string permissionType)
        {
            lock (Store.Lock)
            {
                XmlElement holder = Holder(objectName, objectType), m = Member(holder, permissionIdentifier, permissionType);
                XmlElement p = Store.Find(holder, "Permission", "MemberID", m.GetAttribute("ID"));
                if (p == null) throw Store.Error("\"" + permissionIdentifier + "\" has no permission on \"" + objectName + "\".");
                holder.RemoveChild(p);
                Store.Save();
            }
        }
    }
}
