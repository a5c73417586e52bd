/*
 * An xUnit collection fixture runs start.sh once for the "SharePoint" collection and stop.sh in
 * Dispose, so the service lives as long as that collection's tests. Its static helpers carry the
 * tests: Request writes a request document to a temp file and returns the path, Run passes one or
 * more paths to a single MpfHost.exe process under mono, and Store loads the service's store file
 * for direct checks. The scripts' folder is found by walking up from the test assembly's
 * directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Xunit;

namespace SharePointProvider.Tests
{
    // Starts the SharePoint stand-in (stubs/SharePoint/start.sh) on its own port with a fresh store,
    // and runs requests through MpfHost.exe on the real SharePointProvider.
    public sealed class StandIn : IDisposable
    {
        /// <summary>
        /// These are constants rather than readonly fields so that InlineData attributes can
        /// concatenate Root and Team, since attribute arguments must be compile-time constants.
        /// </summary>
        public const string Port = "8070";
        public const string Root = "http://127.0.0.1:" + Port;
        public const string Team = Root + "/sites/team";
        /// <summary>
        /// The port is part of the path, and Store() reads this file.
        /// </summary>
        public static readonly string StorePath = "/tmp/sharepoint-standin-" + Port + "/store.xml";
        /// <summary>
        /// This is the directory of the test assembly. Exec uses it as the working directory, so
        /// the relative names MpfHost.exe and SharePointProvider.dll in Run resolve there.
        /// </summary>
        private static readonly string Bin = Path.GetDirectoryName(typeof(StandIn).Assembly.Location);
        private static readonly string Stubs = FindStubs();

        /// <summary>
        /// Walks up parent directories until one contains stubs/SharePoint. If no ancestor has it,
        /// GetDirectoryName eventually returns null and Path.Combine throws during type
        /// initialization.
        /// </summary>
        private static string FindStubs()
        {
            string d = Bin;
            while (!Directory.Exists(Path.Combine(d, "stubs", "SharePoint"))) d = Path.GetDirectoryName(d);
            return Path.Combine(d, "stubs", "SharePoint");
        }

        /// <summary>
        /// Asserting that start.sh exits with 0 makes fixture creation fail if the service does not
        /// start, and xUnit then fails every test in the collection.
        /// </summary>
        public StandIn() { Assert.Equal(0, Exec("bash", Path.Combine(Stubs, "start.sh") + " " + Port).Exit); }

        /// <summary>
        /// The exit code of stop.sh is not checked.
        /// </summary>
        public void Dispose() { Exec("bash", Path.Combine(Stubs, "stop.sh") + " " + Port); }

        public struct Result { public int Exit; public string Out, Err; }

        private static Result Exec(string file, string args)
        {
            // UseShellExecute must be false for the output streams to be redirected.
            var psi = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = Bin };
            using (var p = Process.Start(psi))
            {
                // Stderr is drained asynchronously while stdout is read to the end. This keeps a
                // child that fills one pipe from blocking while the other is being read.
                var err = p.StandardError.ReadToEndAsync();
                string o = p.StandardOutput.ReadToEnd();
                // Waiting after both streams are drained ensures that ExitCode is available.
                p.WaitForExit();
                return new Result { Exit = p.ExitCode, Out = o, Err = err.Result };
            }
        }

        // A request file: <executeXml><context><executeContext procedure type/></context><executeData><target/>data</executeData></executeXml>
        public static string Request(string procedure, string data, string target = Team, string type = "write")
        {
            // The "N" format gives 32 hex digits with no dashes, so every request gets a distinct
            // file name. The files stay in the temp folder.
            string f = Path.Combine(Path.GetTempPath(), "sp-" + Guid.NewGuid().ToString("N") + ".xml");
            // Procedure, type and target go in unescaped, and data is a raw XML fragment placed
            // after target. Callers therefore pass text that is already escaped, such as "R&amp;D"
            // in UserGroupTests.
            File.WriteAllText(f, "<executeXml><context><executeContext procedure=\"" + procedure + "\" type=\"" + type + "\"/></context><executeData><target>"
                + target + "</target>" + data + "</executeData></executeXml>");
            return f;
        }

        public static Result Run(params string[] requests)
        {
            // Each path is wrapped in quotes and the paths are joined by a quote-space-quote
            // separator. Run(a, b) therefore becomes ... SharePointProvider "a" "b", two separate
            // arguments that the host runs as one transaction.
            return Exec("mono", "MpfHost.exe SharePointProvider.dll Microsoft.Provisioning.Providers.SharePoint.SharePointProvider \"" + string.Join("\" \"", requests) + "\"");
        }

        // A read step succeeds and its document holds expected.
        public static void AssertRead(string procedure, string data, string target, string expected)
        {
            // The request is marked as a read and aimed at the given target instead of the default
            // Team.
            Result r = Run(Request(procedure, data, target, "read"));
            Assert.True(r.Exit == 0, r.Err);
            Assert.Contains(expected, r.Out);
        }

        public static XmlDocument Store()
        {
            var d = new XmlDocument();
            // The file is reloaded on every call, so the result shows the store as it is after the
            // last Run.
            d.Load(StorePath);
            return d;
        }
    }

    /// <summary>
    /// The class exists only to bind the collection name to StandIn. xUnit creates one StandIn for
    /// all classes marked [Collection("SharePoint")] and disposes it after they finish.
    /// </summary>
    [CollectionDefinition("SharePoint")]
    public class SharePointCollection : ICollectionFixture<StandIn> { }
}
