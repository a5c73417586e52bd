using System;
using System.IO;
using Microsoft.Provisioning.Providers;
using MPFProviderLib;
using MSXML2;
using Xunit;

namespace ProviderBase.Tests
{
    public class ProviderDispatchTests
    {
        // A CreateDatabase request without its required <name>: no SQL server is reached.
        private static IXMLDOMNode Request(string procedure)
        {
            DOMDocument doc = new DOMDocumentClass();
            Assert.True(doc.loadXML("<executeXml><context><executeContext procedure=\"" + procedure +
                "\" type=\"write\"/></context><executeData><serverName>127.0.0.1</serverName></executeData></executeXml>"));
            return doc.documentElement;
        }

        private static IProvProvider Provider()
        {
            IProvProvider provider = new SqlAdministration();
            provider.ActivateProvider(new MpfHost.StepHelper());
            return provider;
        }

        [Fact]
        public void ExecuteAndRollbackReachTheirOwnHandlersUnwrapped()
        {
            IProvProvider provider = Provider();
            Exception executed = Assert.Throws<Exception>(() => provider.ProcessRequest(Request("CreateDatabase")));
            Assert.Equal("The required element 'name' is missing", executed.Message);

            // The rollback handler reads the rollback data first; with none kept it fails there.
            var rolledBack = Assert.Throws<NullReferenceException>(() => provider.RollbackRequest(Request("CreateDatabase")));
            Assert.Contains("CreateDatabaseRollback", rolledBack.StackTrace);
        }

        [Fact]
        public void UnknownProcedureFailsAndMissingRollbackHandlerIsNoOp()
        {
            IProvProvider provider = Provider();
            Assert.Throws<NotSupportedException>(() => provider.ProcessRequest(Request("NoSuchProcedure")));
            Assert.Throws<NotSupportedException>(() => provider.RollbackRequest(Request("NoSuchProcedure")));
            provider.RollbackRequest(Request("DeleteDatabase"));
        }

        [Fact]
        public void HostPrintsTheHandlersErrorAndFails()
        {
            string file = Path.GetTempFileName();
            TextWriter error = Console.Error;
            var captured = new StringWriter();
            try
            {
                File.WriteAllText(file, Request("CreateDatabase").xml);
                Console.SetError(captured);
                int result = MpfHost.Program.Main(new[] { typeof(SqlAdministration).Assembly.Location,
                    typeof(SqlAdministration).FullName, file });
                Assert.NotEqual(0, result);
            }
            finally
            {
                Console.SetError(error);
                File.Delete(file);
            }
            Assert.Contains("The required element 'name' is missing", captured.ToString());
        }
    }
}
