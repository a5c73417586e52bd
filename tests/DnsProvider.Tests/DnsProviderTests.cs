/*
 * Tests the DNS provider end to end by running the MpfHost program in this process on a copy of
 * the provider whose config points at a newly started management host. Each test writes step files
 * holding an executeXml request, and Run passes them to MpfHost's Main in order. Run captures the
 * console, returns the exit code, and parses each printed result line into a document. A run of
 * several steps acts as one unit. When a later step fails, the tests expect the earlier steps of
 * that run to be undone without a rollback error, and they check this with single-step runs
 * afterwards. The fixture is shared by the class, so zones persist between tests, and each test
 * uses zone names of its own.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using Xunit;

namespace DnsProvider.Tests
{
    // Starts DnsManagementHost.exe on a free port and puts a copy of DnsProvider.dll beside a
    // DnsProvider.dll.config that points at it, as the provider is deployed.
    public sealed class ProviderFixture : IDisposable
    {
        /// <summary>
        /// The directory is unique to each fixture and holds the provider copy, its config, every
        /// step file and the trace log; Dispose deletes it.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "dnsprov-" + Guid.NewGuid().ToString("N"));
        public readonly string TraceFile;
        private readonly Process host;

        public ProviderFixture()
        {
            Directory.CreateDirectory(Dir);
            TraceFile = Path.Combine(Dir, "provider.log");
            // The test output directory supplies the provider, its config template and the host
            // executable.
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            // Run loads the provider from Dir, where it sits next to the rewritten config rather
            // than the template.
            File.Copy(Path.Combine(bin, "DnsProvider.dll"), Path.Combine(Dir, "DnsProvider.dll"));
            // The port literal "9011" is replaced by the free port, tracing is switched on and the
            // trace path is set; each Replace matches exact text, so a template written
            // differently would pass through unchanged.
            File.WriteAllText(Path.Combine(Dir, "DnsProvider.dll.config"),
                File.ReadAllText(Path.Combine(bin, "DnsProvider.dll.config")).Replace("\"9011\"", "\"" + port + "\"")
                .Replace("\"enableTrace\" value=\"false\"", "\"enableTrace\" value=\"true\"").Replace("\"traceFile\" value=\"\"", "\"traceFile\" value=\"" + TraceFile + "\""));
            var psi = new ProcessStartInfo("mono", "DnsManagementHost.exe " + port + " DnsManagement.rem")
            {
                UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = bin
            };
            // HOME points into Dir, so anything the host keeps under the home directory is deleted
            // with it.
            psi.EnvironmentVariables["HOME"] = Dir;
            host = Process.Start(psi);
            // This blocks until the host writes a line or closes its output, so the steps do not
            // run before it listens.
            host.StandardOutput.ReadLine();
        }

        public void Dispose()
        {
            host.Kill();
            host.WaitForExit();
            Directory.Delete(Dir, true);
        }
    }

    public class DnsProviderTests : IClassFixture<ProviderFixture>
    {
        private readonly ProviderFixture fx;
        private int files;

        public DnsProviderTests(ProviderFixture fx) { this.fx = fx; }

        /// <summary>
        /// Writes one request to a uniquely named file and returns its path. The request names the
        /// procedure as a write, the server and low logging, followed by the procedure's data
        /// elements.
        /// </summary>
        private string Step(string procedure, string data)
        {
            string path = Path.Combine(fx.Dir, "step" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path, "<executeXml><context><executeContext procedure=\"" + procedure + "\" type=\"write\"/></context><executeData>"
                + "<serverIdentifier>127.0.0.1</serverIdentifier><debugLevel logging=\"low\"/>" + data + "</executeData></executeXml>");
            return path;
        }

        private static string Zone(string zone) { return "<zoneName>" + zone + "</zoneName>"; }

        private static string Record(string zone, string type, string name, params string[] nv)
        {
            string x = "<rrType>MicrosoftDNS_" + type + "Type</rrType><rrName>" + name + "</rrName><properties>"
                + "<property name=\"DnsServerName\">127.0.0.1</property><property name=\"ContainerName\">" + zone + "</property>"
                + "<property name=\"OwnerName\">" + (name == "" ? zone : name + "." + zone) + "</property>";
            for (int i = 0; i < nv.Length; i += 2) x += "<property name=\"" + nv[i] + "\">" + nv[i + 1] + "</property>";
            return Zone(zone) + x + "</properties>";
        }

        // Runs MpfHost's Main on the steps; gives its exit code, the printed result documents and the errors.
        private int Run(out List<XmlDocument> results, out string errors, params string[] steps)
        {
            // The provider path and type name come first, then the step files in the order they
            // should run.
            var args = new List<string> { Path.Combine(fx.Dir, "DnsProvider.dll"), "Microsoft.Provisioning.Providers.DnsProvider" };
            args.AddRange(steps);
            // The console writers are restored in finally, so a throwing Main does not leave the
            // test runner's output captured.
            TextWriter stdout = Console.Out, stderr = Console.Error;
            var o = new StringWriter();
            var e = new StringWriter();
            Console.SetOut(o);
            Console.SetError(e);
            int rc;
            try { rc = MpfHost.Program.Main(args.ToArray()); }
            finally { Console.SetOut(stdout); Console.SetError(stderr); }
            // Only lines that start with the executeXml root are parsed, each as its own document;
            // r[i] matches the i-th step only if every step prints exactly one such line.
            results = o.ToString().Split('\n').Where(l => l.StartsWith("<executeXml")).Select(l => { var d = new XmlDocument(); d.LoadXml(l); return d; }).ToList();
            errors = e.ToString();
            return rc;
        }

        /// <summary>
        /// The path is relative to executeData, and a missing node gives null rather than an
        /// exception.
        /// </summary>
        private static string Value(XmlDocument d, string xpath) { return d.SelectSingleNode("/executeXml/executeData/" + xpath)?.InnerText; }

        /// <summary>
        /// Runs a single GetDNSZone step, asserts it succeeds, and returns one property's text.
        /// </summary>
        private string ZoneProperty(string zone, string name)
        {
            List<XmlDocument> r; string err;
            Assert.Equal(0, Run(out r, out err, Step("GetDNSZone", Zone(zone))));
            return Value(r[0], "properties/property[@name='" + name + "']");
        }

        [Fact]
        public void ZoneProceduresGiveTheirResults()
        {
            List<XmlDocument> r; string err;
            string secondaries = "<properties><property name=\"SecureSecondaries\">1</property><property name=\"Notify\">1</property>"
                + "<property name=\"SecondaryServers\"><value>10.0.0.7</value></property></properties>";
            // The seven steps run as one unit: r[0] is the create, r[3] the resume and r[6] the
            // final read.
            Assert.Equal(0, Run(out r, out err,
                Step("CreateDNSZone", Zone("zone.test") + "<zoneType>primary</zoneType><adminEmail>admin@zone.test</adminEmail>"),
                Step("ResetSecondaries", Zone("zone.test") + secondaries),
                Step("PauseDNSZone", Zone("zone.test")),
                Step("ResumeDNSZone", Zone("zone.test")),
                Step("ReloadDNSZone", Zone("zone.test")),
                Step("RefreshDNSZone", Zone("zone.test")),
                Step("GetDNSZone", Zone("zone.test"))));
            Assert.Equal("zone.test.dns", Value(r[0], "zoneFileName"));
            Assert.All(r.Skip(1), d => Assert.Equal("", Value(d, "operationStatus")));
            Assert.Equal("False", Value(r[3], "zoneWasModified"));
            // Value reads the first value child of SecondaryServers.
            Assert.Equal("10.0.0.7", Value(r[6], "properties/property[@name='SecondaryServers']/value"));
            Assert.Equal("False", Value(r[6], "properties/property[@name='Paused']"));
            Assert.Equal(0, Run(out r, out err, Step("DeleteDNSZone", Zone("zone.test"))));
            // After the delete, reading the zone makes the run exit with 1 and put the lookup
            // error on standard error.
            Assert.Equal(1, Run(out r, out err, Step("GetDNSZone", Zone("zone.test"))));
            Assert.Contains("Unable to locate object", err);
        }

        [Fact]
        public void RecordProceduresGiveTheirResults()
        {
            List<XmlDocument> r; string err;
            string modify = "<rrType>MicrosoftDNS_AType</rrType><rrName>www</rrName><properties><recordCurrent/><recordUpdate>"
                + "<property name=\"IPAddress\">10.0.0.9</property></recordUpdate></properties>";
            // This zone step also passes a user name and password, and the later check on the
            // trace file expects the channel to refuse those credentials while the run still exits
            // 0.
            Assert.Equal(0, Run(out r, out err,
                Step("CreateDNSZone", Zone("rr.test") + "<zoneType>primary</zoneType><userName>dnsadmin</userName><password>x</password>"),
                Step("CreateResourceRecord", Record("rr.test", "A", "www", "IPAddress", "10.0.0.5")),
                Step("CreateResourceRecord", Record("rr.test", "MX", "", "Preference", "10", "MailExchange", "mail.rr.test")),
                Step("CreateResourceRecord", Record("rr.test", "CNAME", "ftp", "PrimaryName", "www.rr.test")),
                Step("GetResourceRecord", Zone("rr.test") + "<rrType>MicrosoftDNS_MXType</rrType>"),
                Step("ModifyResourceRecord", Zone("rr.test") + modify),
                Step("DeleteResourceRecord", Zone("rr.test") + "<rrType>MicrosoftDNS_CNAMEType</rrType><rrName>ftp</rrName>")));
            Assert.Equal("mail.rr.test", Value(r[4], "properties/property[@name='MailExchange']"));
            Assert.Equal("10.0.0.9", Value(r[5], "properties/property[@name='IPAddress']"));
            Assert.Equal("", Value(r[6], "operationStatus"));
            Assert.Contains("Channel refuses credentials", File.ReadAllText(fx.TraceFile));
            // The CNAME deleted in the last step must no longer be found.
            Assert.Equal(1, Run(out r, out err, Step("GetResourceRecord", Zone("rr.test") + "<rrType>MicrosoftDNS_CNAMEType</rrType><rrName>ftp</rrName>")));
            Assert.Contains("Unable to locate object", err);
        }

        [Fact]
        public void FailingStepRollsBackTheZoneAndItsRecord()
        {
            List<XmlDocument> r; string err;
            // The third step fails because its zone does not exist, so the whole run exits 1, and
            // the checks that follow expect the zone created in the first step to be gone.
            Assert.Equal(1, Run(out r, out err,
                Step("CreateDNSZone", Zone("tx.test") + "<zoneType>primary</zoneType>"),
                Step("CreateResourceRecord", Record("tx.test", "A", "www", "IPAddress", "10.0.0.5")),
                Step("GetDNSZone", Zone("missing.test"))));
            Assert.DoesNotContain("Rollback of step", err);
            Assert.Equal(1, Run(out r, out err, Step("GetDNSZone", Zone("tx.test"))));
            Assert.Contains("Unable to locate object", err);
        }

        [Fact]
        public void RolledBackRecordIsTheOneCreated()
        {
            List<XmlDocument> r; string err;
            // The zone comes from a run of its own that succeeds, so only the record from the
            // failing run is undone and the zone stays.
            Assert.Equal(0, Run(out r, out err, Step("CreateDNSZone", Zone("keep.test") + "<zoneType>primary</zoneType>")));
            Assert.Equal(1, Run(out r, out err, Step("CreateResourceRecord", Record("keep.test", "A", "www", "IPAddress", "10.0.0.5")),
                Step("GetDNSZone", Zone("missing.test"))));
            Assert.DoesNotContain("Rollback of step", err);
            Assert.Equal(1, Run(out r, out err, Step("GetResourceRecord", Zone("keep.test") + "<rrType>MicrosoftDNS_AType</rrType><rrName>www</rrName>")));
            Assert.Contains("Unable to locate object", err);
        }

        [Theory]
        [InlineData("PauseDNSZone", "False")]
        [InlineData("ResumeDNSZone", "True")]
        public void FailingStepUndoesPauseOrResume(string procedure, string paused)
        {
            // Each case gets its own zone. Undoing a pause leaves the zone unpaused, and undoing a
            // resume is expected to leave it paused even though it was never paused.
            string zone = procedure.ToLower() + ".test";
            List<XmlDocument> r; string err;
            Assert.Equal(0, Run(out r, out err, Step("CreateDNSZone", Zone(zone) + "<zoneType>primary</zoneType>")));
            Assert.Equal(1, Run(out r, out err, Step(procedure, Zone(zone)), Step("GetDNSZone", Zone("missing.test"))));
            Assert.DoesNotContain("Rollback of step", err);
            Assert.Equal(paused, ZoneProperty(zone, "Paused"));
        }

        [Fact]
        public void FailingStepSetsTheModifiedRecordBack()
        {
            List<XmlDocument> r; string err;
            Assert.Equal(0, Run(out r, out err, Step("CreateDNSZone", Zone("mod.test") + "<zoneType>primary</zoneType>"),
                Step("CreateResourceRecord", Record("mod.test", "A", "www", "IPAddress", "10.0.0.6"))));
            // The change from the first step must be reversed by the failure of the second, and a
            // later read has to show the original address.
            Assert.Equal(1, Run(out r, out err, Step("ModifyResourceRecord", Zone("mod.test") + "<rrType>MicrosoftDNS_AType</rrType><rrName>www</rrName><properties><recordCurrent>"
                + "<property name=\"IPAddress\">10.0.0.6</property></recordCurrent><recordUpdate><property name=\"IPAddress\">10.0.0.66</property></recordUpdate></properties>"),
                Step("GetDNSZone", Zone("missing.test"))));
            Assert.DoesNotContain("Rollback of step", err);
            Assert.Equal(0, Run(out r, out err, Step("GetResourceRecord", Zone("mod.test") + "<rrType>MicrosoftDNS_AType</rrType><rrName>www</rrName>")));
            Assert.Equal("10.0.0.6", Value(r[0], "properties/property[@name='IPAddress']"));
        }

        [Fact]
        public void FailingStepSetsTheSecondariesBack()
        {
            List<XmlDocument> r; string err;
            // Builds a ResetSecondaries step for the test zone from a SecureSecondaries value and
            // a raw list of value elements.
            Func<string, string, string> reset = (secure, servers) => Step("ResetSecondaries", Zone("sec.test") + "<properties><property name=\"SecureSecondaries\">"
                + secure + "</property><property name=\"Notify\">1</property><property name=\"SecondaryServers\">" + servers + "</property></properties>");
            Assert.Equal(0, Run(out r, out err, Step("CreateDNSZone", Zone("sec.test") + "<zoneType>primary</zoneType>"), reset("2", "<value>10.0.0.7</value><value>10.0.0.8</value>")));
            Assert.Equal(1, Run(out r, out err, reset("1", "<value>10.0.0.9</value>"), Step("GetDNSZone", Zone("missing.test"))));
            Assert.DoesNotContain("Rollback of step", err);
            Assert.Equal("2", ZoneProperty("sec.test", "SecureSecondaries"));
            // InnerText joins the text of both value children with no separator, so the two
            // restored servers read as one string.
            Assert.Equal("10.0.0.710.0.0.8", ZoneProperty("sec.test", "SecondaryServers"));
        }

        [Theory]
        [InlineData("GetDNSZone", "", "The required element 'zoneName' is missing")]
        [InlineData("CreateDNSZone", "<zoneName>a.test</zoneName><zoneType/>", "The required element 'zoneType' must not be empty")]
        [InlineData("CreateResourceRecord", "<zoneName>a.test</zoneName><rrType>MicrosoftDNS_AType</rrType>", "The required properties tree is missing")]
        public void MissingRequiredElementFailsWithTheProvidersMessage(string procedure, string data, string message)
        {
            List<XmlDocument> r; string err;
            // Each case fails validation before the provider does any work, so the run exits 1
            // with the provider's own message on standard error.
            Assert.Equal(1, Run(out r, out err, Step(procedure, data)));
            Assert.Contains(message, err);
        }
    }
}
