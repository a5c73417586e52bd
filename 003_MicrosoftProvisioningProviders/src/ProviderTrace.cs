/*
 * A trace listener that puts the local time in front of each WriteLine message, then writes it to
 * the stream or file given to the base class.
 */
using System.Diagnostics;
using System;
using System.IO;
using System.Resources;

namespace Microsoft.Provisioning.Providers
{
    public class ProviderTrace : TextWriterTraceListener
    {
        public ProviderTrace(Stream stream) : base(stream) { }
        public ProviderTrace(string fileName) : base(fileName) { }

        private string DateTimeStamp()
        {
            // The sortable "s" format has no time zone; the tab separates it from the message.
            return System.DateTime.Now.ToString("s") + "\t";
        }

        public override void WriteLine(string message)
        {
            base.WriteLine(this.DateTimeStamp() + message);
        }
    }
}
