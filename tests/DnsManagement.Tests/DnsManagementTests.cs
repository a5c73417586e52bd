/*
 * Runs the DNS management remoting service in its own host process and checks its zone and record
 * methods through a remoting proxy, reading results back with DnsPropertyTree. HostFixture starts
 * the host once for the whole test class, so every test shares the same host, zones and trace
 * file. For that reason each test works on a zone name of its own. The helpers Zone, GetZone,
 * Record and GetRecord fill in the fixed arguments of the long service signatures and leave the
 * status and XML outputs in the st and tree fields. A separate class tests DnsPropertyTree's add,
 * update, delete and XML parsing without any host.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Microsoft.Provisioning.Providers;
using Xunit;

namespace DnsManagement.Tests
{
    // Starts DnsManagementHost.exe on a free port with tracing switched on in a private Mono registry,
    // and hands the tests a remoting proxy, as DnsProvider gets one.
    public sealed class HostFixture : IDisposable
    {
        /// <summary>
        /// The proxy is created once in the constructor, and every test of the class calls through
        /// it, so they all act on one host and see each other's zones.
        /// </summary>
        public readonly Microsoft.Provisioning.Providers.DnsManagement Dns;
        /// <summary>
        /// This path is written into the registry values below; TracingEndsEveryCallItStarts counts
        /// markers in this file.
        /// </summary>
        public readonly string TraceFile;
        private readonly Process host;
        /// <summary>
        /// The directory is unique to each fixture and serves both as the Mono registry root and as
        /// HOME for the host; Dispose deletes it with everything in it.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "dnsmgmt-" + Guid.NewGuid().ToString("N"));

        public HostFixture()
        {
            // The directories spell out a registry key under LocalMachine in the layout of Mono's
            // file-based registry, and values.xml beside them holds that key's values: a trace
            // level of 4 and the trace file path.
            string key = Path.Combine(dir, "LocalMachine/software/microsoft/provisioning/providers/dnsprovider/dnsmanagement");
            Directory.CreateDirectory(key);
            TraceFile = Path.Combine(dir, "trace.log");
            File.WriteAllText(Path.Combine(key, "values.xml"), "<values><value name=\"TraceLevel\" type=\"int\">4</value>"
                + "<value name=\"TraceFile\" type=\"string\">" + TraceFile + "</value></values>");
            // Binding to port 0 lets the system choose a free loopback port; the listener is
            // stopped at once so the host can bind the same port.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            // The host gets the port and the object URI as arguments and runs from the test output
            // directory, where DnsManagementHost.exe sits.
            var psi = new ProcessStartInfo("mono", "DnsManagementHost.exe " + port + " DnsManagement.rem")
            {
                UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory
            };
            // MONO_REGISTRY_PATH makes the host read the registry prepared above instead of the
            // default one, which is how tracing gets switched on.
            psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = dir;
            psi.EnvironmentVariables["HOME"] = dir;
            host = Process.Start(psi);
            // This waits until the host writes its first line or closes its output, and the proxy
            // is only made after that, so the first call finds the host listening.
            host.StandardOutput.ReadLine();
            // Activator.GetObject only builds a proxy for the URI; nothing is sent to the host
            // until a method is called on it.
            Dns = (Microsoft.Provisioning.Providers.DnsManagement)Activator.GetObject(typeof(Microsoft.Provisioning.Providers.DnsManagement),
                "tcp://127.0.0.1:" + port + "/DnsManagement.rem");
        }

        public void Dispose()
        {
            // The host is killed and waited for before the directory is deleted, so the process no
            // longer holds files inside it.
            host.Kill();
            host.WaitForExit();
            Directory.Delete(dir, true);
        }
    }

    public class DnsManagementTests : IClassFixture<HostFixture>
    {
        /// <summary>
        /// This is passed as the server argument of every call and as DnsServerName in every record
        /// created.
        /// </summary>
        private const string S = "127.0.0.1";
        private readonly HostFixture fx;
        private readonly Microsoft.Provisioning.Providers.DnsManagement D;
        /// <summary>
        /// The last call's status and XML output are stored here; xUnit makes a new instance for
        /// each test, so tests do not share them.
        /// </summary>
        private string st, tree;

        public DnsManagementTests(HostFixture fx) { this.fx = fx; D = fx.Dns; }

        /// <summary>
        /// Builds a properties document from alternating names and values, e.g. ("TTL", "600")
        /// gives &lt;properties&gt;&lt;property
        /// name="TTL"&gt;600&lt;/property&gt;&lt;/properties&gt;; an odd count throws on nv[i + 1],
        /// and values are inserted without escaping.
        /// </summary>
        private static string Props(params string[] nv)
        {
            string x = "";
            for (int i = 0; i < nv.Length; i += 2) x += "<property name=\"" + nv[i] + "\">" + nv[i + 1] + "</property>";
            return "<properties>" + x + "</properties>";
        }

        /// <summary>
        /// Creates a zone with "admin@" plus the zone name as the admin address and returns the
        /// data file name the service reports; "create.test" gives "create.test.dns".
        /// </summary>
        private string Zone(string name, string type = "primary", string props = "")
        {
            string file;
            D.CreateDNSZone(S, "", "", name, type, "admin@" + name, "commit", "high", props, out st, out file);
            return file;
        }

        private DnsPropertyTree GetZone(string name)
        {
            D.GetDNSZone(S, "", "", name, "high", "", out st, out tree);
            return new DnsPropertyTree(tree);
        }

        /// <summary>
        /// Prepends the server, zone and owner pairs to the caller's pairs, which is why the array
        /// is six longer, and expands a short type such as "A" into the full record class name.
        /// </summary>
        private void Record(string zone, string type, string owner, params string[] nv)
        {
            string[] all = new string[nv.Length + 6];
            new[] { "DnsServerName", S, "ContainerName", zone, "OwnerName", owner }.CopyTo(all, 0);
            nv.CopyTo(all, 6);
            D.CreateResourceRecord(S, "", "", zone, "MicrosoftDNS_" + type + "Type", "commit", "high", Props(all), out st);
        }

        /// <summary>
        /// The name is relative to the zone ("www"), and an empty name means the zone apex; the
        /// optional filter is a properties document that narrows the match.
        /// </summary>
        private DnsPropertyTree GetRecord(string zone, string type, string name, string filter = "")
        {
            D.GetResourceRecord(S, "", "", zone, "MicrosoftDNS_" + type + "Type", name, "high", filter, out st, out tree);
            return new DnsPropertyTree(tree);
        }

        [Fact]
        public void CreateDNSZoneGivesItsDataFileAndSoaAndTwiceFails()
        {
            // These checks show the @ of the admin address becomes a dot in the SOA
            // ResponsibleParty, a primary zone reads back ZoneType "0", and an NS record naming
            // the server comes with the new zone.
            Assert.Equal("create.test.dns", Zone("create.test"));
            Assert.Equal("0", GetZone("create.test").GetValue("ZoneType"));
            Assert.Equal("admin.create.test", GetRecord("create.test", "SOA", "").GetValue("ResponsibleParty"));
            Assert.Equal(S, GetRecord("create.test", "NS", "").GetValue("NSHost"));
            // Creating the same zone a second time must fail, with a message that names both the
            // method and the zone.
            var e = Assert.ThrowsAny<Exception>(() => Zone("create.test"));
            Assert.Contains("Error calling CreateZone method for zone create.test", e.Message);
            Assert.Contains("already exists", e.Message);
        }

        [Fact]
        public void SecondaryZoneNeedsItsMaster()
        {
            // A secondary zone without an IpAddr property fails with a message about its master;
            // given one, the address comes back as MasterServers.
            Assert.Contains("master", Assert.ThrowsAny<Exception>(() => Zone("second.test", "secondary")).Message);
            Zone("second.test", "secondary", Props("IpAddr", "10.1.1.1"));
            Assert.Equal(new[] { "10.1.1.1" }, GetZone("second.test").GetArrayValue("MasterServers"));
        }

        [Fact]
        public void DeleteDNSZoneTakesItsRecords()
        {
            Zone("gone.test");
            Record("gone.test", "A", "www.gone.test", "IPAddress", "10.0.0.1");
            // Deleting the zone also takes its A record with it, and a second delete fails with
            // the same message as the lookup does.
            D.DeleteDNSZone(S, "", "", "gone.test", "high", out st);
            Assert.Equal("Unable to locate object", Assert.ThrowsAny<Exception>(() => GetZone("gone.test")).Message);
            Assert.ThrowsAny<Exception>(() => GetRecord("gone.test", "A", "www"));
            Assert.Equal("Unable to locate object", Assert.ThrowsAny<Exception>(() => D.DeleteDNSZone(S, "", "", "gone.test", "high", out st)).Message);
        }

        [Fact]
        public void ResetSecondariesSetsTheLists()
        {
            Zone("reset.test");
            // An array property is written as one property element with a value child for each
            // item.
            D.ResetSecondaries(S, "", "", "reset.test", "high", "<properties><property name=\"SecureSecondaries\">2</property><property name=\"Notify\">1</property>"
                + "<property name=\"SecondaryServers\"><value>10.0.0.7</value><value>10.0.0.8</value></property>"
                + "<property name=\"NotifyServers\"><value>10.0.0.9</value></property></properties>", out st);
            DnsPropertyTree z = GetZone("reset.test");
            Assert.Equal("2", z.GetValue("SecureSecondaries"));
            Assert.Equal(new[] { "10.0.0.7", "10.0.0.8" }, z.GetArrayValue("SecondaryServers"));
            Assert.Equal(new[] { "10.0.0.9" }, z.GetArrayValue("NotifyServers"));
        }

        [Fact]
        public void PauseAndResumeDNSZone()
        {
            Zone("pause.test");
            D.PauseDNSZone(S, "", "", "pause.test", "high", out st);
            Assert.Equal("True", GetZone("pause.test").GetValue("Paused"));
            bool modified;
            // The modified output is not checked here; only the Paused flag, read back as the
            // string "True" or "False", is.
            D.ResumeDNSZone(S, "", "", "pause.test", "high", out st, out modified);
            Assert.Equal("False", GetZone("pause.test").GetValue("Paused"));
        }

        [Fact]
        public void ReloadAndRefreshNeedTheZone()
        {
            Zone("reload.test");
            D.ReloadDNSZone(S, "", "", "reload.test", "high", out st);
            D.RefreshDNSZone(S, "", "", "reload.test", "high", out st);
            // A successful reload or refresh leaves the status output as an empty string.
            Assert.Equal("", st);
            Assert.Equal("Unable to locate object", Assert.ThrowsAny<Exception>(() => D.ReloadDNSZone(S, "", "", "none.test", "high", out st)).Message);
            Assert.Equal("Unable to locate object", Assert.ThrowsAny<Exception>(() => D.RefreshDNSZone(S, "", "", "none.test", "high", out st)).Message);
        }

        [Theory]
        [InlineData("A", "www", "IPAddress", "10.0.0.5")]
        [InlineData("MX", "", "MailExchange", "mail.rr.test")]
        [InlineData("CNAME", "ftp", "PrimaryName", "www.rr.test")]
        public void CreateAndGetResourceRecord(string type, string name, string property, string value)
        {
            // The zone is named after the lowercased type, so the three cases never share a zone;
            // for MX the empty name makes the owner the zone itself, "mx.rr.test".
            string zone = type.ToLower() + ".rr.test";
            Zone(zone);
            string owner = name == "" ? zone : name + "." + zone;
            // An MX record also needs a Preference, so that case passes one more pair.
            if (type == "MX") Record(zone, type, owner, property, value, "Preference", "10");
            else Record(zone, type, owner, property, value);
            DnsPropertyTree r = GetRecord(zone, type, name);
            Assert.Equal(value, r.GetValue(property));
            Assert.Equal(owner, r.GetValue("OwnerName"));
        }

        [Theory]
        [InlineData("no.test", "IPAddress", "10.0.0.1", "The zone no.test does not exist")]
        [InlineData("colour.test", "Colour", "red", "Not found: Colour")]
        [InlineData("badip.test", "IPAddress", "10.0.0.300", "Invalid parameter: IPAddress")]
        public void CreateResourceRecordFailsAsTheServerDoes(string zone, string property, string value, string message)
        {
            // The no.test case deliberately creates no zone; the other two create theirs and then
            // fail on an unknown property name or an address octet over 255.
            if (zone != "no.test") Zone(zone);
            string e = Assert.ThrowsAny<Exception>(() => Record(zone, "A", "www." + zone, property, value)).Message;
            // The service prefixes the server's reason with the method and the zone, separated by
            // a colon.
            Assert.Equal("Error in CreateResourceRecord method for zone " + zone + ": " + message, e);
        }

        [Fact]
        public void ModifyResourceRecordChangesTheMatchedRecord()
        {
            Zone("modify.test");
            Record("modify.test", "A", "www.modify.test", "IPAddress", "10.0.0.1");
            // recordCurrent picks the record by its present values, and recordUpdate gives the
            // values to set; the tree output returns the record after the change.
            string xml = "<properties><recordCurrent><property name=\"IPAddress\">10.0.0.1</property></recordCurrent>"
                + "<recordUpdate><property name=\"IPAddress\">10.0.0.2</property><property name=\"TTL\">600</property></recordUpdate></properties>";
            D.ModifyResourceRecord(S, "", "", "modify.test", "MicrosoftDNS_AType", "www", "commit", "high", xml, out st, out tree);
            Assert.Equal("10.0.0.2", new DnsPropertyTree(tree).GetValue("IPAddress"));
            DnsPropertyTree r = GetRecord("modify.test", "A", "www");
            Assert.Equal("10.0.0.2", r.GetValue("IPAddress"));
            Assert.Equal("600", r.GetValue("TTL"));
            // Repeating the same modification fails, because no record holds the old address any
            // more.
            Assert.Contains("Object not found", Assert.ThrowsAny<Exception>(
                () => D.ModifyResourceRecord(S, "", "", "modify.test", "MicrosoftDNS_AType", "www", "commit", "high", xml, out st, out tree)).Message);
        }

        [Fact]
        public void SoaIsReadAndModifiedButNeverCreatedOrDeleted()
        {
            Zone("soa.test");
            // The SOA is picked with an empty name and an empty recordCurrent, since it is the
            // zone's only SOA record.
            D.ModifyResourceRecord(S, "", "", "soa.test", "MicrosoftDNS_SOAType", "", "commit", "high",
                "<properties><recordCurrent/><recordUpdate><property name=\"SerialNumber\">7</property></recordUpdate></properties>", out st, out tree);
            Assert.Equal("7", GetRecord("soa.test", "SOA", "").GetValue("SerialNumber"));
            Assert.Contains("can not be created", Assert.ThrowsAny<Exception>(() => Record("soa.test", "SOA", "soa.test")).Message);
            Assert.Contains("can not be deleted", Assert.ThrowsAny<Exception>(
                () => D.DeleteResourceRecord(S, "", "", "soa.test", "MicrosoftDNS_SOAType", "", "commit", "high", "", out st)).Message);
        }

        [Fact]
        public void DeleteResourceRecordRemovesOnlyTheMatchedOne()
        {
            Zone("delete.test");
            Record("delete.test", "A", "www.delete.test", "IPAddress", "10.0.0.1");
            Record("delete.test", "A", "www.delete.test", "IPAddress", "10.0.0.2");
            // Two A records share the owner, and the IPAddress filter makes sure only the first is
            // deleted.
            D.DeleteResourceRecord(S, "", "", "delete.test", "MicrosoftDNS_AType", "www", "commit", "high", Props("IPAddress", "10.0.0.1"), out st);
            Assert.Equal("10.0.0.2", GetRecord("delete.test", "A", "www").GetValue("IPAddress"));
        }

        // The WQL that the lookups send: owner and extra properties narrow to one record, names are escaped.
        [Fact]
        public void RecordLookupNeedsExactlyOneMatch()
        {
            Zone("match.test");
            Record("match.test", "A", "www.match.test", "IPAddress", "10.0.0.1");
            Record("match.test", "A", "www.match.test", "IPAddress", "10.0.0.2");
            // Two A records at one owner make the lookup without a filter ambiguous, and the error
            // reports how many matched.
            Assert.Equal("Object not found\r\nError:Unable to get unique object: 2 matches found.", Assert.ThrowsAny<Exception>(() => GetRecord("match.test", "A", "www")).Message);
            // The owner is matched here despite its different letter case, and the filter narrows
            // the result to a single record.
            Assert.Equal("10.0.0.2", GetRecord("match.test", "A", "WWW", Props("IPAddress", "10.0.0.2")).GetValue("IPAddress"));
            Assert.Equal("Object not found\r\nError:Unable to locate object", Assert.ThrowsAny<Exception>(() => GetRecord("match.test", "A", "nope")).Message);
            // A property name with a hyphen is rejected by name, while a well-formed but unknown
            // name only fails when the query runs.
            Assert.Contains("Invalid property name: IP-Address", Assert.ThrowsAny<Exception>(() => GetRecord("match.test", "A", "www", Props("IP-Address", "x"))).Message);
            Assert.Contains("Invalid query", Assert.ThrowsAny<Exception>(() => GetRecord("match.test", "A", "www", Props("Colour", "x"))).Message);
            // The zone name contains a double quote and a backslash; reading it back unchanged
            // shows both survive the query.
            Zone("q\"uo\\te.test");
            Assert.Equal("q\"uo\\te.test", GetZone("q\"uo\\te.test").GetValue("Name"));
        }

        [Fact]
        public void TracingEndsEveryCallItStarts()
        {
            Zone("trace.test");
            // The zone is created first so the trace file already has content; the two lookups
            // must then add exactly two end markers.
            int before = Regex.Matches(File.ReadAllText(fx.TraceFile), @"\*\* End DnsManagement instance \*\*").Count;
            GetZone("trace.test");
            GetZone("trace.test");
            Assert.Equal(before + 2, Regex.Matches(File.ReadAllText(fx.TraceFile), @"\*\* End DnsManagement instance \*\*").Count);
        }

        /// <summary>
        /// Exposes the protected GetPropertyTree, so the test can run it on a management object
        /// fetched without the service.
        /// </summary>
        private sealed class Probe : DnsResourceRecord_A
        {
            public string Tree(ManagementObject mo) { return GetPropertyTree(mo); }
        }

        [Fact]
        public void RecordPropertyTreeKeepsStringArrayItems()
        {
            // A zone object of this process's own stand-in server is the one object with a string array.
            var scope = new ManagementScope(@"\\local\root\MicrosoftDNS", null);
            // The zone is created straight through System.Management, with IpAddr as a real string
            // array, and then fetched by name with a query.
            var cls = new ManagementClass(scope, new ManagementPath("MicrosoftDNS_Zone"), null);
            ManagementBaseObject p = cls.GetMethodParameters("CreateZone");
            p["ZoneName"] = "array.test";
            p["ZoneType"] = 1;
            p["IpAddr"] = new[] { "10.2.2.2", "10.2.2.3" };
            cls.InvokeMethod("CreateZone", p, null);
            var e = new ManagementObjectSearcher(scope, new SelectQuery("SELECT * FROM MicrosoftDNS_Zone WHERE Name=\"array.test\"")).Get().GetEnumerator();
            e.MoveNext();
            // Each array item has to come back as a separate value, in order.
            Assert.Equal(new[] { "10.2.2.2", "10.2.2.3" }, new DnsPropertyTree(new Probe().Tree((ManagementObject)e.Current)).GetArrayValue("MasterServers"));
        }
    }

    public class DnsPropertyTreeTests
    {
        [Fact]
        public void PropertiesAreFoundByTheirName()
        {
            var t = new DnsPropertyTree();
            // Adding a null array returns false and adds nothing, Update and Delete return true
            // for an existing name, and deleting the only entry leaves the count at zero.
            Assert.False(t.Add("NotifyServers", (string[])null));
            t.Add("TTL", "3600");
            Assert.True(t.Update("TTL", "600"));
            Assert.Equal("600", t.GetValue("TTL"));
            Assert.True(t.Delete("TTL"));
            Assert.Equal(0, t.Count);
            var m = new DnsModifyPropertyTree();
            // DnsModifyPropertyTree accepts and returns array values in the same way.
            m.Add("NotifyServers", new[] { "10.0.0.9" });
            Assert.Equal(new[] { "10.0.0.9" }, m.GetArrayValue("NotifyServers"));
        }

        [Fact]
        public void XmlWithADeclarationIsRead()
        {
            // Both the constructor and InitializeTree have to skip the XML declaration and the
            // comment before the root element.
            string xml = "<?xml version=\"1.0\"?><!-- zone --><properties><property name=\"TTL\">600</property></properties>";
            Assert.Equal("600", new DnsPropertyTree(xml).GetValue("TTL"));
            var t = new DnsPropertyTree();
            t.InitializeTree(xml);
            Assert.Equal("600", t.GetValue("TTL"));
        }
    }
}
