// Stand-in for WMI's DNS server provider (root\MicrosoftDNS): the classes MicrosoftDNS_Zone and
// MicrosoftDNS_<T>Type (A, CNAME, MX, NS, PTR, SRV, SOA), their methods, and WQL SELECTs over an
// in-memory model of DNS servers, zones and resource records kept for the life of the process.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace System.Management
{
    internal sealed class WmiMember
    {
        public string Name;
        public CimType Type;
        public bool IsArray;

        // "Name:s Flag:b Count:u32 Port:u16 List:s[]"
        public static List<WmiMember> Parse(string spec)
        {
            var list = new List<WmiMember>();
            foreach (string item in spec.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] nt = item.Split(':');
                list.Add(new WmiMember
                {
                    Name = nt[0],
                    IsArray = nt[1].EndsWith("[]"),
                    Type = nt[1].StartsWith("b") ? CimType.Boolean : nt[1] == "u16" ? CimType.UInt16 : nt[1] == "u32" ? CimType.UInt32 : CimType.String
                });
            }
            return list;
        }

        public static WmiMember Find(List<WmiMember> members, string name)
        {
            WmiMember m = members.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
            if (m == null) throw new ManagementException("Not found: " + name);
            return m;
        }

        public object Coerce(object v)
        {
            if (v == null) return null;
            try
            {
                if (IsArray)
                {
                    if (v is string || !(v is IEnumerable)) throw new InvalidCastException();
                    return ((IEnumerable)v).Cast<object>().Select(o => Convert.ToString(o, CultureInfo.InvariantCulture)).ToArray();
                }
                if (v is Enum) v = Convert.ToInt64(v);
                switch (Type)
                {
                    case CimType.Boolean: return Convert.ToBoolean(v, CultureInfo.InvariantCulture);
                    case CimType.UInt16: return Convert.ToUInt16(v, CultureInfo.InvariantCulture);
                    case CimType.UInt32: return Convert.ToUInt32(v, CultureInfo.InvariantCulture);
                    default: return Convert.ToString(v, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception)
            {
                throw new ManagementException("Type mismatch: " + Name);
            }
        }
    }

    internal sealed class WmiClass
    {
        public string Name;
        public WmiClass Parent;
        public List<WmiMember> Props, Own;
        public Dictionary<string, List<WmiMember>> Methods = new Dictionary<string, List<WmiMember>>(StringComparer.OrdinalIgnoreCase);

        private static readonly Dictionary<string, WmiClass> All = new Dictionary<string, WmiClass>(StringComparer.OrdinalIgnoreCase);
        public static readonly WmiClass Zone, Record;
        private const string RecordProps = "DnsServerName:s ContainerName:s DomainName:s OwnerName:s RecordClass:u16 TTL:u32 TextRepresentation:s RecordData:s";

        static WmiClass()
        {
            Zone = Define("MicrosoftDNS_Zone", null, "", "Name:s DnsServerName:s ContainerName:s ZoneType:u32 DsIntegrated:b DataFile:s Paused:b "
                + "MasterServers:s[] SecondaryServers:s[] NotifyServers:s[] SecureSecondaries:u32 Notify:u32");
            Zone.Methods["CreateZone"] = WmiMember.Parse("ZoneName:s ZoneType:u32 DsIntegrated:b DataFileName:s IpAddr:s[] AdminEmailName:s");
            Zone.Methods["ResetSecondaries"] = WmiMember.Parse("SecureSecondaries:u32 SecondaryServers:s[] Notify:u32 NotifyServers:s[]");
            foreach (string m in new[] { "PauseZone", "ResumeZone", "ReloadZone", "ForceRefresh" }) Zone.Methods[m] = new List<WmiMember>();
            Record = Define("MicrosoftDNS_ResourceRecord", null, "", RecordProps);
            string[,] types = {
                { "A", "IPAddress:s" }, { "CNAME", "PrimaryName:s" }, { "MX", "Preference:u16 MailExchange:s" }, { "NS", "NSHost:s" },
                { "PTR", "PTRDomainName:s" }, { "SRV", "Priority:u16 Weight:u16 Port:u16 SRVDomainName:s" },
                { "SOA", "SerialNumber:u32 PrimaryServer:s ResponsibleParty:s RefreshInterval:u32 RetryDelay:u32 ExpireLimit:u32 MinimumTTL:u32" } };
            for (int i = 0; i <= types.GetUpperBound(0); i++)
            {
                WmiClass c = Define("MicrosoftDNS_" + types[i, 0] + "Type", Record, RecordProps, types[i, 1]);
                if (types[i, 0] != "SOA")
                    c.Methods["CreateInstanceFromPropertyData"] = WmiMember.Parse("DnsServerName:s ContainerName:s OwnerName:s RecordClass:u16 TTL:u32 " + types[i, 1]);
                c.Methods["Modify"] = WmiMember.Parse("TTL:u32 " + types[i, 1]);
            }
        }

        private static WmiClass Define(string name, WmiClass parent, string inherited, string own)
        {
            var c = new WmiClass { Name = name, Parent = parent, Props = WmiMember.Parse(inherited + " " + own), Own = WmiMember.Parse(own) };
            All[name] = c;
            return c;
        }

        public static WmiClass Get(string name)
        {
            WmiClass c;
            if (name == null || !All.TryGetValue(name, out c)) throw new ManagementException("Invalid class: " + name);
            return c;
        }

        // The record type a MicrosoftDNS_<T>Type class stands for, e.g. "MX".
        public string RecordType { get { return Name.Substring(13, Name.Length - 17); } }

        public bool Is(WmiClass other) { return this == other || (Parent != null && Parent.Is(other)); }

        public List<WmiMember> Method(string name)
        {
            List<WmiMember> m;
            if (name == null || !Methods.TryGetValue(name, out m)) throw new ManagementException("Invalid method: " + name);
            return m;
        }

        // Every property the class or one of its subclasses has, as a WHERE clause may name it.
        public bool Knows(string property)
        {
            return string.Equals(property, "__CLASS", StringComparison.OrdinalIgnoreCase)
                || All.Values.Any(c => c.Is(this) && c.Props.Any(p => string.Equals(p.Name, property, StringComparison.OrdinalIgnoreCase)));
        }
    }

    internal sealed class WmiEntity
    {
        public WmiClass Class;
        public string Server;
        public bool Deleted;
        public Dictionary<string, object> Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string name]
        {
            get { object v; Values.TryGetValue(name, out v); return v; }
            set { Values[WmiMember.Find(Class.Props, name).Name] = value; }
        }

        public string Text(string name) { return Convert.ToString(this[name], CultureInfo.InvariantCulture); }
    }

    internal static class DnsServerModel
    {
        public static readonly object Lock = new object();
        private static readonly Dictionary<string, List<WmiEntity>> Servers = new Dictionary<string, List<WmiEntity>>(StringComparer.OrdinalIgnoreCase);
        private static readonly Regex Select = new Regex(@"^\s*SELECT\s+\*\s+FROM\s+(\w+)(?:\s+WHERE\s+(.+?))?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex Condition = new Regex(@"\G\s*(\w+)\s*=\s*""((?:[^""\\]|\\.)*)""\s*(AND\b|$)", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private static List<WmiEntity> On(string server)
        {
            List<WmiEntity> list;
            if (!Servers.TryGetValue(server, out list)) Servers[server] = list = new List<WmiEntity>();
            return list;
        }

        // SELECT * FROM <class> [WHERE <prop>="<value>" [AND <prop>="<value>"]...], values with \" and \\ escapes.
        public static List<WmiEntity> Query(string server, string wql)
        {
            // Only SELECT * with property="value" tests joined by AND is accepted here; a property
            // list in place of *, OR, and WQL's other operators such as LIKE or <> give an invalid
            // query in this stub, unlike WMI, which accepts them.
            Match m = Select.Match(wql ?? "");
            if (!m.Success) throw new ManagementException("Invalid query: " + wql);
            WmiClass cls = WmiClass.Get(m.Groups[1].Value);
            var conditions = new List<KeyValuePair<string, string>>();
            string where = m.Groups[2].Value;
            int at = 0;
            while (m.Groups[2].Success && at < where.Length)
            {
                Match c = Condition.Match(where, at);
                if (!c.Success || c.Length == 0 || !cls.Knows(c.Groups[1].Value)) throw new ManagementException("Invalid query: " + wql);
                conditions.Add(new KeyValuePair<string, string>(c.Groups[1].Value, Regex.Replace(c.Groups[2].Value, @"\\(.)", "$1")));
                at += c.Length;
            }
            lock (Lock)
            {
                return On(server).Where(e => e.Class.Is(cls) && conditions.All(c => Matches(e, c.Key, c.Value))).ToList();
            }
        }

        // String comparisons ignore case, as DNS names do; a property the instance lacks never matches.
        private static bool Matches(WmiEntity e, string property, string value)
        {
            if (string.Equals(property, "__CLASS", StringComparison.OrdinalIgnoreCase))
                return string.Equals(e.Class.Name, value, StringComparison.OrdinalIgnoreCase);
            if (!e.Class.Props.Any(p => string.Equals(p.Name, property, StringComparison.OrdinalIgnoreCase))) return false;
            object v = e[property];
            return v != null && !(v is string[]) && string.Equals(e.Text(property), value, StringComparison.OrdinalIgnoreCase);
        }

        private static WmiEntity FindZone(string server, string name)
        {
            return On(server).FirstOrDefault(e => e.Class == WmiClass.Zone && string.Equals(e.Text("Name"), name, StringComparison.OrdinalIgnoreCase));
        }

        public static void Delete(WmiEntity target)
        {
            lock (Lock)
            {
                if (target == null || target.Deleted) throw new ManagementException("Not found");
                List<WmiEntity> all = On(target.Server);
                foreach (WmiEntity e in all.Where(e => e == target || (target.Class == WmiClass.Zone && e.Class.Is(WmiClass.Record)
                    && string.Equals(e.Text("ContainerName"), target.Text("Name"), StringComparison.OrdinalIgnoreCase))))
                    e.Deleted = true;
                all.RemoveAll(e => e.Deleted);
            }
        }

        public static ManagementBaseObject Invoke(string server, WmiClass cls, WmiEntity target, string method, ManagementBaseObject inParams)
        {
            List<WmiMember> parameters = cls.Method(method);
            Func<string, object> p = name => inParams[name];
            object path = null;
            lock (Lock)
            {
                bool isStatic = method == "CreateZone" || method == "CreateInstanceFromPropertyData";
                if (!isStatic && (target == null || target.Deleted)) throw new ManagementException("Not found: " + method + " needs an existing instance");
                switch (method)
                {
                    case "CreateZone": path = CreateZone(server, p); break;
                    case "CreateInstanceFromPropertyData": path = CreateRecord(server, cls, p); break;
                    case "PauseZone": target["Paused"] = true; break;
                    case "ResumeZone": target["Paused"] = false; break;
                    // ReloadZone and ForceRefresh leave the model unchanged here, while the DNS
                    // provider reloads the zone from its storage or has a secondary zone update
                    // from its master.
                    case "ReloadZone":
                    case "ForceRefresh": break;
                    default:
                        // ResetSecondaries and Modify: each parameter given replaces the property of that name.
                        foreach (WmiMember m in parameters)
                            if (p(m.Name) != null || method == "ResetSecondaries") target[m.Name] = p(m.Name);
                        Describe(target);
                        break;
                }
            }
            var outParams = new ManagementBaseObject(WmiMember.Parse("ReturnValue:u32 RR:s"), new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase));
            outParams["ReturnValue"] = 0;
            // RR holds what the switch above returned. For a new record, that is its text form
            // (owner IN type data) rather than an object path as the DNS provider gives. For every
            // method but CreateZone and CreateInstanceFromPropertyData, RR is null.
            outParams["RR"] = path;
            return outParams;
        }

        private static string CreateZone(string server, Func<string, object> p)
        {
            string name = (string)p("ZoneName");
            object type = p("ZoneType");
            string[] masters = (string[])p("IpAddr");
            if (string.IsNullOrEmpty(name) || type == null || (uint)type > 2) throw new ManagementException("Invalid parameter: ZoneName or ZoneType");
            if (FindZone(server, name) != null) throw new ManagementException("The zone " + name + " already exists");
            if ((uint)type == 1 && (masters == null || masters.Length == 0)) throw new ManagementException("A secondary zone needs the addresses of its master servers");
            bool ds = (bool?)p("DsIntegrated") ?? false;
            var zone = new WmiEntity { Class = WmiClass.Zone, Server = server };
            zone["Name"] = zone["ContainerName"] = name;
            zone["DnsServerName"] = server;
            zone["ZoneType"] = type;
            zone["DsIntegrated"] = ds;
            zone["DataFile"] = ds ? null : ((string)p("DataFileName") ?? name + ".dns");
            zone["Paused"] = false;
            zone["MasterServers"] = masters;
            zone["SecureSecondaries"] = 0u;
            zone["Notify"] = 0u;
            On(server).Add(zone);
            if ((uint)type == 0)
            {
                string admin = (string)p("AdminEmailName");
                Add(NewRecord(server, "SOA", name, name, "SerialNumber", 1u, "PrimaryServer", server, "ResponsibleParty",
                    string.IsNullOrEmpty(admin) ? "hostmaster." + name : admin.Replace('@', '.'),
                    "RefreshInterval", 900u, "RetryDelay", 600u, "ExpireLimit", 86400u, "MinimumTTL", 3600u));
                Add(NewRecord(server, "NS", name, name, "NSHost", server));
            }
            return "MicrosoftDNS_Zone.Name=\"" + name + "\"";
        }

        private static WmiEntity NewRecord(string server, string type, string zone, string owner, params object[] values)
        {
            var r = new WmiEntity { Class = WmiClass.Get("MicrosoftDNS_" + type + "Type"), Server = server };
            r["DnsServerName"] = server;
            r["ContainerName"] = r["DomainName"] = zone;
            r["OwnerName"] = owner;
            r["RecordClass"] = (ushort)1;
            r["TTL"] = 3600u;
            for (int i = 0; i < values.Length; i += 2) r[(string)values[i]] = values[i + 1];
            return r;
        }

        private static string CreateRecord(string server, WmiClass cls, Func<string, object> p)
        {
            string zoneName = (string)p("ContainerName"), owner = (string)p("OwnerName");
            if (FindZone(server, zoneName) == null) throw new ManagementException("The zone " + zoneName + " does not exist");
            if (owner == null || !(string.Equals(owner, zoneName, StringComparison.OrdinalIgnoreCase) || owner.EndsWith("." + zoneName, StringComparison.OrdinalIgnoreCase)))
                throw new ManagementException("Invalid parameter: OwnerName " + owner + " is not in zone " + zoneName);
            foreach (WmiMember m in cls.Own)
                if (p(m.Name) == null) throw new ManagementException("Invalid parameter: " + m.Name + " is required");
            IPAddress ip;
            if (cls.Name == "MicrosoftDNS_AType" && !(IPAddress.TryParse((string)p("IPAddress"), out ip) && ip.AddressFamily == Net.Sockets.AddressFamily.InterNetwork))
                throw new ManagementException("Invalid parameter: IPAddress");
            WmiEntity r = NewRecord(server, cls.RecordType, zoneName, owner);
            foreach (WmiMember m in cls.Method("CreateInstanceFromPropertyData"))
                if (p(m.Name) != null) r[m.Name] = p(m.Name);
            Add(r);
            return r.Text("TextRepresentation");
        }

        // A record the same as one the server holds already is not added twice.
        private static void Add(WmiEntity r)
        {
            Describe(r);
            if (!On(r.Server).Any(e => e.Class == r.Class && e.Text("TextRepresentation").Equals(r.Text("TextRepresentation"), StringComparison.OrdinalIgnoreCase)))
                On(r.Server).Add(r);
        }

        private static void Describe(WmiEntity r)
        {
            if (!r.Class.Is(WmiClass.Record)) return;
            r["RecordData"] = string.Join(" ", r.Class.Own.Select(m => r.Text(m.Name)));
            r["TextRepresentation"] = r.Text("OwnerName") + " IN " + r.Class.RecordType + " " + r.Text("RecordData");
        }
    }
}
