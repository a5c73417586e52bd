using System;
using System.Collections;
using System.Configuration;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;

namespace Microsoft.Provisioning.Providers
{
    /// <summary>
    /// Serves DnsManagement as a well-known remoting object on a TcpChannel bound to 127.0.0.1, so
    /// that DnsProvider reaches it at tcp://server:port/uri. Usage: DnsManagementHost.exe [port [uri]];
    /// the defaults are remotingPort and remotingUri of DnsManagementHost.exe.config.
    /// </summary>
    public static class DnsManagementHost
    {
        public static void Main(string[] args)
        {
            string port = args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["remotingPort"];
            string uri = args.Length > 1 ? args[1] : ConfigurationManager.AppSettings["remotingUri"];
            IDictionary channelProperties = new Hashtable();
            channelProperties["port"] = int.Parse(port);
            channelProperties["bindTo"] = "127.0.0.1";
            ChannelServices.RegisterChannel(new TcpChannel(channelProperties, null, null), false);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(DnsManagement), uri, WellKnownObjectMode.Singleton);
            Console.WriteLine("DnsManagement serving at tcp://127.0.0.1:{0}/{1}", port, uri);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
