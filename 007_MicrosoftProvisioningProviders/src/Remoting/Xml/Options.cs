/*
 * Declares three numbered values, 0 to 2, marking an XML remoting item as required, optional or
 * output-only.
 */
using System.CodeDom.Compiler;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Web.Services.Protocols;
using System.Web.Services;
using System.Web.Services.Description;
namespace Microsoft.Provisioning.Providers.Remoting {
		namespace Xml {
				#pragma warning disable 1591
				public enum Options {
						Required = 0, 
						Optional = 1, 
						OutputOnly = 2, 
				}
				#pragma warning restore 1591
		}
}
