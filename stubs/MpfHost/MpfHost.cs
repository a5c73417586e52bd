// Stand-in for the provisioning engine, doing only its part towards a provider: load the provider
// class, run each request file's executeXml through ProcessRequest with a helper of its own that
// keeps that step's rollback data, print each result, and when a step fails roll back the
// completed steps in reverse order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using MPFProviderLib;
using MSXML2;

namespace MpfHost
{
    /// <summary>The rollback data of one step.</summary>
    public class StepHelper : IProvHelper
    {
        private readonly Hashtable data = new Hashtable();

        public void SetRollbackData(string name, object value) { data[name] = value; }
        public object GetRollbackData(string name) { return data[name]; }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: mono MpfHost.exe <provider assembly> <provider class> <request.xml>...");
                return 2;
            }
            Assembly assembly = Assembly.LoadFrom(Path.GetFullPath(args[0]));
            IProvProvider provider = (IProvProvider)Activator.CreateInstance(assembly.GetType(args[1], true));
            var done = new List<KeyValuePair<StepHelper, IXMLDOMNode>>();
            int result = 0;
            for (int i = 2; i < args.Length && result == 0; i++)
            {
                var helper = new StepHelper();
                try
                {
                    DOMDocument doc = new DOMDocumentClass();
                    if (!doc.loadXML(File.ReadAllText(args[i])))
                        throw new InvalidDataException(args[i] + " is not well-formed XML");
                    provider.ActivateProvider(helper);
                    provider.ProcessRequest(doc.documentElement);
                    Console.WriteLine(doc.xml);
                    done.Add(new KeyValuePair<StepHelper, IXMLDOMNode>(helper, doc.documentElement));
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Step " + args[i] + " failed: " + e.Message);
                    result = 1;
                }
            }
            for (int i = done.Count - 1; result != 0 && i >= 0; i--)
            {
                try
                {
                    provider.ActivateProvider(done[i].Key);
                    provider.RollbackRequest(done[i].Value);
                    Console.WriteLine("Rolled back: " + done[i].Value.xml);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Rollback of step " + (i + 1) + " failed: " + e.Message);
                }
            }
            provider.DeactivateProvider();
            return result;
        }
    }
}
