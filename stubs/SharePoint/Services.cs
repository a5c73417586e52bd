// Stand-in of SharePoint's web services Admin, Sites, SiteData and Webs, over the XML store.
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.Services;
using System.Xml;
using Microsoft.Provisioning.Providers.SharePoint.WebRefs;

namespace SharePointStandIn
{
    [WebService(Namespace = Store.NS)]
    public class Admin : WebService
    {
        [WebMethod]
        public string CreateSite(string Url, string Title, string Description, int Lcid, string WebTemplate, string OwnerLogin, string OwnerName, string OwnerEmail, string PortalUrl, string PortalName)
        {
            lock (Store.Lock)
            {
                string path = Store.PathOf(Url);
                if (path == "" || Store.Find(Store.Doc, "Web", "Url", path, true) != null) throw Store.Error("Another site already exists at " + Url + ".");
                XmlElement site = Store.Doc.CreateElement("Site");
                site.SetAttribute("Url", path);
                site.SetAttribute("PortalUrl", PortalUrl);
                site.SetAttribute("PortalName", PortalName);
                site.SetAttribute("UserProfileGUID", Guid.NewGuid().ToString("B"));
                site.SetAttribute("LastModified", Store.Now);
                site.SetAttribute("NextID", "1");
                XmlElement owner = (XmlElement)site.AppendChild(Store.Doc.CreateElement("User"));
                owner.SetAttribute("ID", Store.NextId(site).ToString());
                owner.SetAttribute("LoginName", OwnerLogin);
                owner.SetAttribute("Name", OwnerName);
                owner.SetAttribute("Email", OwnerEmail);
                owner.SetAttribute("Notes", "");
                XmlElement web = (XmlElement)site.AppendChild(Store.Doc.CreateElement("Web"));
                web.SetAttribute("Url", path);
                web.SetAttribute("Title", Title);
                web.SetAttribute("Description", Description);
                web.SetAttribute("Author", OwnerLogin);
                web.SetAttribute("Language", Lcid.ToString());
                web.SetAttribute("Template", WebTemplate);
                web.SetAttribute("WebID", Guid.NewGuid().ToString("B"));
                web.SetAttribute("LastModified", Store.Now);
                foreach (XmlElement d in Store.All(Store.Doc.DocumentElement, "DefaultRole"))
                {
                    XmlElement role = (XmlElement)web.AppendChild(Store.Doc.CreateElement("Role"));
                    role.SetAttribute("ID", Store.NextId(site).ToString());
                    foreach (string a in new string[] { "Name", "Description", "Mask" }) role.SetAttribute(a, d.GetAttribute(a));
                    if (d.GetAttribute("Owner") == "True") role.AppendChild(Store.Doc.CreateElement("Member")).Attributes.Append(Store.Doc.CreateAttribute("ID")).Value = owner.GetAttribute("ID");
                }
                Store.Doc.DocumentElement.AppendChild(site);
                Store.Save();
                return Store.Host + path;
            }
        }

        [WebMethod]
        public void DeleteSite(string Url)
        {
            lock (Store.Lock)
            {
                XmlElement site = Store.Find(Store.Doc.DocumentElement, "Site", "Url", Store.PathOf(Url));
                if (site == null) throw Store.Error("There is no site at " + Url + ".");
                site.ParentNode.RemoveChild(site);
                Store.Save();
            }
        }

        [WebMethod]
        public XmlNode GetLanguages()
        {
            lock (Store.Lock)
            {
                XmlElement r = Store.Result("Languages");
                foreach (XmlElement l in Store.All(Store.Doc.DocumentElement, "Language")) Store.Copy(r, l);
                return r;
            }
        }

        // The store is the configuration: refreshing the cache reads it again from its file.
        [WebMethod]
        public void RefreshConfigCache(Guid VirtualServerId, bool AdminGroupChanged)
        {
            // Both arguments are ignored in this stub, and every call reloads the whole store.
            // SharePoint instead refreshes the configuration cache of the virtual server that
            // VirtualServerId names.
            lock (Store.Lock) Store.Load();
        }
    }

    [WebService(Namespace = Store.NS)]
    public class Sites : WebService
    {
        [WebMethod]
        public uint GetSiteTemplates(uint LCID, out Template[] TemplateList)
        {
            List<Template> l = new List<Template>();
            lock (Store.Lock)
                foreach (XmlElement e in Store.All(Store.Doc.DocumentElement, "Template", false, "LCID", LCID.ToString()))
                    l.Add(new Template { ID = int.Parse(e.GetAttribute("ID")), Title = e.GetAttribute("Title"), Name = e.GetAttribute("Name"), Description = e.GetAttribute("Description"), ImageUrl = e.GetAttribute("ImageUrl"), IsUnique = e.GetAttribute("IsUnique") == "True", IsHidden = e.GetAttribute("IsHidden") == "True", IsCustom = e.GetAttribute("IsCustom") == "True" });
            TemplateList = l.ToArray();
            return 0;
        }
    }

    [WebService(Namespace = Store.NS)]
    public class Webs : WebService
    {
        private static XmlNode WebList(string name, bool deep)
        {
            lock (Store.Lock)
            {
                XmlElement r = Store.Result(name);
                foreach (XmlElement w in Store.All(Store.Web, "Web", deep))
                    Store.Copy(r, w, "Description", "Author", "Language", "Template", "WebID", "LastModified").SetAttribute("Url", Store.FullUrl(w));
                return r;
            }
        }

        [WebMethod]
        public XmlNode GetWebCollection() { return WebList("Webs", false); }

        [WebMethod]
        public XmlNode GetAllSubWebCollection() { return WebList("Webs", true); }

        [WebMethod]
        public XmlNode GetListTemplates()
        {
            lock (Store.Lock)
            {
                XmlElement web = Store.Web, r = Store.Result("ListTemplates");
                foreach (XmlElement t in Store.All(Store.Doc.DocumentElement, "ListTemplate")) Store.Copy(r, t);
                return r;
            }
        }

        [WebMethod]
        public string WebUrlFromPageUrl(string pageUrl)
        {
            lock (Store.Lock)
            {
                XmlElement w = Store.WebOf(Store.PathOf(pageUrl));
                if (w == null) throw Store.Error("There is no web at " + pageUrl + ".");
                return Store.FullUrl(w);
            }
        }
    }

    [WebService(Namespace = Store.NS)]
    public class SiteData : WebService
    {
        private static XmlElement List(string name)
        {
            XmlElement web = Store.Web;
            XmlElement l = Store.Find(web, "List", "Title", name) ?? Store.Find(web, "List", "ID", name);
            if (l == null) throw Store.Error("List '" + name + "' does not exist at " + Store.FullUrl(web) + ".");
            return l;
        }

        // Members of a role or group as <name><tag .../></name>, e.g. <Users><User ID=".." LoginName=".."/></Users>
        private static string MemberList(XmlElement holder, string name, string tag)
        {
            XmlElement r = new XmlDocument().CreateElement(name);
            foreach (XmlElement e in Members.Of(holder, tag)) Store.Copy(r, e);
            return r.OuterXml;
        }

        private static string Permissions(XmlElement holder)
        {
            XmlElement r = new XmlDocument().CreateElement("Permissions");
            foreach (XmlElement p in Store.All(holder, "Permission")) Store.Copy(r, p);
            return r.OuterXml;
        }

        private static string Relative(XmlElement web, string url)
        {
            string path = Store.PathOf(url), w = web.GetAttribute("Url");
            return (path.StartsWith(w + "/", StringComparison.OrdinalIgnoreCase) ? path.Substring(w.Length) : path).Trim('/');
        }

        private static _sFPUrl[] Urls(XmlElement folder)
        {
            List<_sFPUrl> l = new List<_sFPUrl>();
            foreach (XmlNode n in folder.ChildNodes)
                if (n is XmlElement e && (e.Name == "Folder" || e.Name == "File"))
                    l.Add(new _sFPUrl { Url = e.GetAttribute("Url"), LastModified = Store.Time(e), IsFolder = e.Name == "Folder" });
            return l.ToArray();
        }

        [WebMethod]
        public uint EnumerateFolder(string strFolderUrl, out _sFPUrl[] vUrls)
        {
            lock (Store.Lock)
            {
                XmlElement web = Store.Web;
                XmlElement f = Store.Find(web, "Folder", "Url", Relative(web, strFolderUrl), true);
                if (f == null) throw Store.Error("The folder " + strFolderUrl + " does not exist.");
                vUrls = Urls(f);
                return 0;
            }
        }

        [WebMethod]
        public uint GetAttachments(string strListName, string strItemId, out string[] vAttachments)
        {
            lock (Store.Lock)
            {
                XmlElement item = Store.Find(List(strListName), "Item", "ID", strItemId);
                if (item == null) throw Store.Error("Item " + strItemId + " does not exist in list '" + strListName + "'.");
                List<string> l = new List<string>();
                foreach (XmlElement a in Store.All(item, "Attachment")) l.Add(Store.Host + a.GetAttribute("Url"));
                vAttachments = l.ToArray();
                return 0;
            }
        }

        [WebMethod]
        public uint GetList(string strListName, out _sListMetadata sListMetadata, out _sProperty[] vProperties)
        {
            lock (Store.Lock)
            {
                XmlElement l = List(strListName);
                DateTime t = Store.Time(l);
                sListMetadata = new _sListMetadata { Title = l.GetAttribute("Title"), Description = l.GetAttribute("Description"), BaseType = l.GetAttribute("BaseType"), BaseTemplate = l.GetAttribute("BaseTemplate"), DefaultViewUrl = l.GetAttribute("DefaultViewUrl"), LastModified = t, LastModifiedForceRecrawl = t, Author = l.GetAttribute("Author"), ValidSecurityInfo = true, InheritedSecurity = Store.All(l, "Permission").Count == 0, ReadSecurity = 1, Permissions = Permissions(l) };
                List<_sProperty> p = new List<_sProperty>();
                foreach (XmlElement f in Store.All(l, "Field")) p.Add(new _sProperty { Name = f.GetAttribute("Name"), Title = f.GetAttribute("Title"), Type = f.GetAttribute("Type") });
                vProperties = p.ToArray();
                return 0;
            }
        }

        [WebMethod]
        public uint GetListCollection(out _sList[] vLists)
        {
            lock (Store.Lock)
            {
                List<_sList> r = new List<_sList>();
                foreach (XmlElement l in Store.All(Store.Web, "List"))
                    r.Add(new _sList { InternalName = l.GetAttribute("ID"), Title = l.GetAttribute("Title"), Description = l.GetAttribute("Description"), BaseType = l.GetAttribute("BaseType"), BaseTemplate = l.GetAttribute("BaseTemplate"), DefaultViewUrl = l.GetAttribute("DefaultViewUrl"), LastModified = l.GetAttribute("LastModified"), PermId = l.GetAttribute("ID"), InheritedSecurity = Store.All(l, "Permission").Count == 0 });
                vLists = r.ToArray();
                return 0;
            }
        }

        [WebMethod]
        public uint GetSite(out _sSiteMetadata sSiteMetadata, out _sWebWithTime[] vWebs, out string strUsers, out string strGroups, out string[] vGroups)
        {
            lock (Store.Lock)
            {
                XmlElement site = Store.SiteOf(Store.Web);
                DateTime t = Store.Time(site);
                sSiteMetadata = new _sSiteMetadata { LastModified = t, LastModifiedForceRecrawl = t, SmallSite = true, PortalUrl = site.GetAttribute("PortalUrl"), UserProfileGUID = site.GetAttribute("UserProfileGUID"), ValidSecurityInfo = true };
                List<_sWebWithTime> w = new List<_sWebWithTime>();
                foreach (XmlElement e in Store.All(site, "Web", true)) w.Add(new _sWebWithTime { Url = Store.FullUrl(e), LastModified = Store.Time(e) });
                vWebs = w.ToArray();
                XmlElement users = new XmlDocument().CreateElement("Users");
                foreach (XmlElement u in Store.All(site, "User")) Store.Copy(users, u);
                strUsers = users.OuterXml;
                XmlElement groups = new XmlDocument().CreateElement("Groups");
                List<string> g = new List<string>();
                foreach (XmlElement e in Store.All(site, "Group"))
                {
                    Store.Copy(groups, e);
                    g.Add(MemberList(e, "Users", "User"));
                }
                strGroups = groups.OuterXml;
                vGroups = g.ToArray();
                return 0;
            }
        }

        [WebMethod]
        public uint GetSiteAndWeb(string strUrl, out string strSite, out string strWeb)
        {
            lock (Store.Lock)
            {
                XmlElement w = Store.WebOf(Store.PathOf(strUrl));
                if (w == null) throw Store.Error("There is no web at " + strUrl + ".");
                strSite = Store.FullUrl(Store.SiteOf(w));
                strWeb = Store.FullUrl(w);
                return 0;
            }
        }

        [WebMethod]
        public uint GetWeb(out _sWebMetadata sWebMetadata, out _sWebWithTime[] vWebs, out _sListWithTime[] vLists, out _sFPUrl[] vFPUrls, out string strRoles, out string[] vRolesUsers, out string[] vRolesGroups)
        {
            lock (Store.Lock)
            {
                XmlElement web = Store.Web;
                DateTime t = Store.Time(web);
                sWebMetadata = new _sWebMetadata { LastModified = t, LastModifiedForceRecrawl = t, WebID = web.GetAttribute("WebID"), Title = web.GetAttribute("Title"), Description = web.GetAttribute("Description"), Author = web.GetAttribute("Author"), Language = uint.Parse(web.GetAttribute("Language")), InheritedSecurity = web.ParentNode.Name == "Web", ValidSecurityInfo = true, Permissions = Permissions(web) };
                List<_sWebWithTime> w = new List<_sWebWithTime>();
                foreach (XmlElement e in Store.All(web, "Web")) w.Add(new _sWebWithTime { Url = Store.FullUrl(e), LastModified = Store.Time(e) });
                vWebs = w.ToArray();
                List<_sListWithTime> l = new List<_sListWithTime>();
                foreach (XmlElement e in Store.All(web, "List")) l.Add(new _sListWithTime { InternalName = e.GetAttribute("ID"), LastModified = Store.Time(e), IsEmpty = Store.All(e, "Item").Count == 0 });
                vLists = l.ToArray();
                vFPUrls = Urls(web);
                XmlElement roles = new XmlDocument().CreateElement("Roles");
                List<string> ru = new List<string>(), rg = new List<string>();
                foreach (XmlElement r in Store.All(web, "Role"))
                {
                    Store.Copy(roles, r);
                    ru.Add(MemberList(r, "Users", "User"));
                    rg.Add(MemberList(r, "Groups", "Group"));
                }
                strRoles = roles.OuterXml;
                vRolesUsers = ru.ToArray();
                vRolesGroups = rg.ToArray();
                return 0;
            }
        }

        // Items of a list as an ADO rowset (<xml><rs:data><z:row ows_Field=".."/></rs:data></xml>),
        // filtered by a CAML <Where> (Eq, Neq, Contains, BeginsWith, And, Or), with the fields that
        // the <FieldRef>s of strViewFields name (all when none) and at most uRowLimit rows (0: all).
        [WebMethod]
        public string GetListItems(string strListName, string strQuery, string strViewFields, uint uRowLimit)
        {
            lock (Store.Lock)
            {
                XmlElement list = List(strListName);
                XmlDocument q = new XmlDocument();
                q.LoadXml("<q>" + strQuery + strViewFields + "</q>");
                XmlElement where = (XmlElement)q.DocumentElement.SelectSingleNode("Where");
                List<string> fields = new List<string>();
                foreach (XmlElement f in q.DocumentElement.SelectNodes("FieldRef")) fields.Add(f.GetAttribute("Name"));
                XmlDocument d = new XmlDocument();
                d.LoadXml("<xml xmlns:rs=\"urn:schemas-microsoft-com:rowset\" xmlns:z=\"#RowsetSchema\"><rs:data/></xml>");
                XmlElement data = (XmlElement)d.DocumentElement.FirstChild;
                foreach (XmlElement item in Store.All(list, "Item"))
                {
                    if (uRowLimit != 0 && data.ChildNodes.Count >= uRowLimit) break;
                    if (where != null && where.FirstChild is XmlElement c && !Match(c, item)) continue;
                    XmlElement row = (XmlElement)data.AppendChild(d.CreateElement("z", "row", "#RowsetSchema"));
                    foreach (XmlAttribute a in item.Attributes)
                        if (fields.Count == 0 || a.Name == "ID" || fields.Contains(a.Name)) row.SetAttribute("ows_" + a.Name, a.Value);
                }
                data.SetAttribute("ItemCount", data.ChildNodes.Count.ToString());
                return d.DocumentElement.OuterXml;
            }
        }

        private static bool Match(XmlElement c, XmlElement item)
        {
            if (c.Name == "And" || c.Name == "Or")
            {
                bool a = Match((XmlElement)c.ChildNodes[0], item), b = Match((XmlElement)c.ChildNodes[1], item);
                return c.Name == "And" ? a && b : a || b;
            }
            string field = ((XmlElement)c.SelectSingleNode("FieldRef")).GetAttribute("Name");
            string v = item.GetAttribute(field), want = c.SelectSingleNode("Value")?.InnerText ?? "";
            switch (c.Name)
            {
                case "Eq": return Store.Same(v, want);
                case "Neq": return !Store.Same(v, want);
                case "Contains": return v.IndexOf(want, StringComparison.OrdinalIgnoreCase) >= 0;
                case "BeginsWith": return v.StartsWith(want, StringComparison.OrdinalIgnoreCase);
            }
            // Only Eq, Neq, Contains and BeginsWith are compared in this stub, joined by And and
            // Or. Any other CAML operator, such as Gt, Lt, Geq, Leq, IsNull or IsNotNull, ends
            // here with an error, whereas SharePoint evaluates them.
            throw Store.Error("The query operator " + c.Name + " is not supported.");
        }
    }
}
