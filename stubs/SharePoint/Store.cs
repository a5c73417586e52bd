// Stand-in of SharePoint's web services: the one XML store behind every service, the site and web
// that a request's URL names (<web>/_vti_bin/<Service>.asmx), and the SOAP fault shape of errors.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Web;
using System.Web.Services.Protocols;
using System.Xml;

namespace SharePointStandIn
{
    public class Global : HttpApplication
    {
        // Every <web>/_vti_bin/<Service>.asmx is served by the one _vti_bin/<Service>.asmx, the web
        // path kept for the service.
        protected void Application_BeginRequest(object sender, EventArgs e)
        {
            string path = Request.Path;
            int i = path.IndexOf("/_vti_bin/", StringComparison.OrdinalIgnoreCase);
            if (i < 0) return;
            Context.Items["web"] = path.Substring(0, i);
            if (i > 0) Context.RewritePath(path.Substring(i));
        }
    }

    public static class Store
    {
        public const string NS = "http://schemas.microsoft.com/sharepoint/soap/";
        public static readonly object Lock = new object();
        private static XmlDocument doc;

        public static XmlDocument Doc { get { if (doc == null) Load(); return doc; } }

        private static string FilePath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("SHAREPOINT_STORE");
                return string.IsNullOrEmpty(p) ? HttpRuntime.AppDomainAppPath + ConfigurationManager.AppSettings["store"] : p;
            }
        }

        public static void Load()
        {
            XmlDocument d = new XmlDocument();
            d.Load(FilePath);
            doc = d;
        }

        public static void Save() { Doc.Save(FilePath); }

        public static SoapException Error(string message)
        {
            XmlDocument d = new XmlDocument();
            XmlElement detail = d.CreateElement(SoapException.DetailElementName.Name, SoapException.DetailElementName.Namespace);
            detail.AppendChild(d.CreateElement("errorstring", NS)).InnerText = message;
            return new SoapException(message, SoapException.ServerFaultCode, "", detail);
        }

        // Scheme, host and port of the request, e.g. http://127.0.0.1:8070
        public static string Host { get { return HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Authority); } }

        public static string FullUrl(XmlElement e) { return Host + e.GetAttribute("Url"); }

        // The path of a full or server-relative URL, without a trailing slash.
        public static string PathOf(string url)
        {
            if (url.StartsWith("http:", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https:", StringComparison.OrdinalIgnoreCase))
                url = Uri.UnescapeDataString(new Uri(url).AbsolutePath);
            return url.TrimEnd('/');
        }

        public static bool Same(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }

        // Child elements named tag (all descendants when deep) whose attribute attr equals value, ignoring case.
        public static List<XmlElement> All(XmlNode parent, string tag, bool deep = false, string attr = null, string value = null)
        {
            List<XmlElement> l = new List<XmlElement>();
            XmlNodeList nodes = deep ? ((parent as XmlElement)?.GetElementsByTagName(tag) ?? ((XmlDocument)parent).GetElementsByTagName(tag)) : parent.ChildNodes;
            foreach (XmlNode n in nodes)
                if (n is XmlElement e && e.Name == tag && (attr == null || Same(e.GetAttribute(attr), value))) l.Add(e);
            return l;
        }

        public static XmlElement Find(XmlNode parent, string tag, string attr, string value, bool deep = false)
        {
            List<XmlElement> l = All(parent, tag, deep, attr, value);
            return l.Count > 0 ? l[0] : null;
        }

        // The web whose URL is the longest prefix of path, or null.
        public static XmlElement WebOf(string path)
        {
            XmlElement best = null;
            foreach (XmlElement w in All(Doc, "Web", true))
            {
                string u = w.GetAttribute("Url");
                if ((Same(u, path) || path.StartsWith(u + "/", StringComparison.OrdinalIgnoreCase)) && (best == null || u.Length > best.GetAttribute("Url").Length)) best = w;
            }
            return best;
        }

        // The web the request's URL names.
        public static XmlElement Web
        {
            get
            {
                string path = (HttpContext.Current.Items["web"] as string) ?? "";
                XmlElement w = Find(Doc, "Web", "Url", path, true);
                if (w == null) throw Error("There is no Web named \"" + path + "\".");
                return w;
            }
        }

        public static XmlElement SiteOf(XmlElement web)
        {
            XmlNode n = web;
            while (n.Name != "Site") n = n.ParentNode;
            return (XmlElement)n;
        }

        public static DateTime Time(XmlElement e)
        {
            string t = e.GetAttribute("LastModified");
            return t == "" ? DateTime.MinValue.ToUniversalTime() : XmlConvert.ToDateTime(t, XmlDateTimeSerializationMode.Utc);
        }

        public static string Now { get { return XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc); } }

        public static int NextId(XmlElement site)
        {
            int id = int.Parse(site.GetAttribute("NextID"));
            site.SetAttribute("NextID", (id + 1).ToString());
            return id;
        }

        // A result element in the services' namespace, e.g. <Groups xmlns="...soap/">.
        public static XmlElement Result(string name) { return new XmlDocument().CreateElement(name, NS); }

        // Appends a copy of e (its attributes, not its children) under parent, in parent's namespace.
        public static XmlElement Copy(XmlElement parent, XmlElement e, params string[] skip)
        {
            XmlElement c = parent.OwnerDocument.CreateElement(e.Name, parent.NamespaceURI);
            foreach (XmlAttribute a in e.Attributes)
                if (Array.IndexOf(skip, a.Name) < 0) c.SetAttribute(a.Name, a.Value);
            parent.AppendChild(c);
            return c;
        }
    }
}
