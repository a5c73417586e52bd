/*
 * Trace listener writing to a stream or file that prefixes each WriteLine message with a local
 * timestamp and a tab, while Write passes text through unchanged.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Xml.Schema;
using System.Management;

namespace Microsoft.Provisioning.Providers
{
    public class DnsManagementTrace : TextWriterTraceListener
	{
		public DnsManagementTrace(Stream stream ): base(stream)
		{
		}

		public DnsManagementTrace(String fileName) : base(fileName)
		{
		}

		string DateTimeStamp()
		{
			// The "s" format is the sortable pattern, which has no time zone, so stamps sort as
			// text.
			return DateTime.Now.ToString("s") + '\t' ;
		}

		public override  void Write(string Message)
		{
			base.Write(Message) ;
		}
		public override void WriteLine(string Message)
		{
			base.WriteLine(DateTimeStamp() + Message) ;
		}
	}
}
