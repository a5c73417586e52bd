// Stand-in for System.Management as used against WMI's DNS server provider (root\MicrosoftDNS):
// only the classes and members that DnsManagement calls, working on the in-memory DNS servers
// of DnsServerModel.cs (one per server name given in the scope path).
using System.Collections.Generic;

namespace System.Management
{
    public enum CimType { String = 8, Boolean = 11, UInt16 = 18, UInt32 = 19 }

    public class ManagementException : SystemException
    {
        internal ManagementException(string message) : base(message) { }
    }

    public class CompletedEventArgs : EventArgs
    {
        internal CompletedEventArgs() { }
    }

    public class ConnectionOptions
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }

    public class ObjectGetOptions { }

    public class InvokeMethodOptions { }

    public class ManagementScope
    {
        private readonly string path;

        /// <summary>
        /// The ConnectionOptions argument is dropped here, so Username and Password have no effect.
        /// The real ManagementScope uses them to authenticate when it connects to a remote server.
        /// </summary>
        public ManagementScope(string path, ConnectionOptions options) { this.path = path; }

        // \\server\root\MicrosoftDNS gives "server"; any other namespace cannot be reached.
        internal string Server
        {
            get
            {
                string p = path ?? "";
                int cut = p.StartsWith(@"\\") ? p.IndexOf('\\', 2) : -1;
                if (cut < 3 || !string.Equals(p.Substring(cut + 1), @"root\MicrosoftDNS", StringComparison.OrdinalIgnoreCase))
                    throw new ManagementException("Invalid namespace: " + p);
                return p.Substring(2, cut - 2);
            }
        }
    }

    public class ManagementPath
    {
        internal readonly string ClassName;
        public ManagementPath(string path) { ClassName = path; }
    }

    public class ObjectQuery
    {
        internal readonly string QueryString;
        public ObjectQuery(string query) { QueryString = query; }
    }

    public class SelectQuery : ObjectQuery
    {
        public SelectQuery(string query) : base(query) { }
    }

    public class PropertyData
    {
        private readonly IDictionary<string, object> values;
        private readonly WmiMember member;

        internal PropertyData(WmiMember member, IDictionary<string, object> values) { this.member = member; this.values = values; }
        public string Name { get { return member.Name; } }
        public object Value { get { object v; values.TryGetValue(member.Name, out v); return v; } }
        public CimType Type { get { return member.Type; } }
        public bool IsArray { get { return member.IsArray; } }
    }

    public class PropertyDataCollection
    {
        private readonly List<WmiMember> members;
        private readonly IDictionary<string, object> values;

        internal PropertyDataCollection(List<WmiMember> members, IDictionary<string, object> values) { this.members = members; this.values = values; }

        public PropertyData this[string propertyName]
        {
            get { return new PropertyData(WmiMember.Find(members, propertyName), values); }
        }

        public IEnumerator<PropertyData> GetEnumerator()
        {
            foreach (WmiMember m in members) yield return new PropertyData(m, values);
        }
    }

    public class ManagementBaseObject : IDisposable
    {
        internal List<WmiMember> Members;
        internal IDictionary<string, object> Values;

        internal ManagementBaseObject(List<WmiMember> members, IDictionary<string, object> values) { Members = members; Values = values; }

        // Values are turned into the member's CIM type as they are set; an unknown name fails.
        public object this[string propertyName]
        {
            get { return new PropertyData(WmiMember.Find(Members, propertyName), Values).Value; }
            set { lock (DnsServerModel.Lock) { WmiMember m = WmiMember.Find(Members, propertyName); Values[m.Name] = m.Coerce(value); } }
        }

        public PropertyDataCollection Properties { get { return new PropertyDataCollection(Members, Values); } }

        /// <summary>
        /// Does nothing in this stub, whereas the real ManagementBaseObject releases the WMI object
        /// it wraps.
        /// </summary>
        public void Dispose() { }
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal readonly ManagementScope Scope;
        internal readonly WmiEntity Entity;

        internal ManagementObject(ManagementScope scope, WmiEntity entity)
            : base(entity == null ? new List<WmiMember>() : entity.Class.Props, entity == null ? new Dictionary<string, object>() : entity.Values)
        {
            Scope = scope;
            Entity = entity;
        }

        internal virtual WmiClass Class { get { return Entity.Class; } }

        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            return new ManagementBaseObject(Class.Method(methodName), new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase));
        }

        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
        {
            // The options argument is ignored here, while the real InvokeMethod passes it to WMI
            // with the call.
            return DnsServerModel.Invoke(Scope.Server, Class, Entity, methodName, inParameters ?? GetMethodParameters(methodName));
        }

        public object InvokeMethod(string methodName, object[] args)
        {
            ManagementBaseObject inParams = GetMethodParameters(methodName);
            for (int i = 0; args != null && i < args.Length; i++) inParams[inParams.Members[i].Name] = args[i];
            return InvokeMethod(methodName, inParams, null)["ReturnValue"];
        }

        public void Delete() { DnsServerModel.Delete(Entity); }
    }

    public class ManagementClass : ManagementObject
    {
        private readonly string className;

        public ManagementClass(ManagementScope scope, ManagementPath path, ObjectGetOptions options) : base(scope, null)
        {
            className = path.ClassName;
        }

        internal override WmiClass Class { get { return WmiClass.Get(className); } }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private readonly ManagementScope scope;
        private readonly ObjectQuery query;

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query) { this.scope = scope; this.query = query; }
        public ManagementObjectCollection Get() { return new ManagementObjectCollection(scope, query.QueryString); }
        public void Dispose() { }
    }

    // The query runs when the collection is first counted or enumerated, as WMI's does.
    public class ManagementObjectCollection : IDisposable
    {
        private readonly ManagementScope scope;
        private readonly string query;
        private List<ManagementObject> results;

        internal ManagementObjectCollection(ManagementScope scope, string query) { this.scope = scope; this.query = query; }

        internal List<ManagementObject> Results
        {
            get
            {
                if (results == null)
                {
                    results = new List<ManagementObject>();
                    foreach (WmiEntity e in DnsServerModel.Query(scope.Server, query)) results.Add(new ManagementObject(scope, e));
                }
                return results;
            }
        }

        public int Count { get { return Results.Count; } }
        public ManagementObjectEnumerator GetEnumerator() { return new ManagementObjectEnumerator(this); }
        public void Dispose() { }

        public class ManagementObjectEnumerator
        {
            private readonly ManagementObjectCollection owner;
            private int index = -1;

            internal ManagementObjectEnumerator(ManagementObjectCollection owner) { this.owner = owner; }
            public bool MoveNext() { return ++index < owner.Results.Count; }
            public ManagementBaseObject Current { get { return owner.Results[index]; } }
        }
    }
}
