/*
 * Defines four request calls that each pass XML, a rollback string array and a target name. XML
 * and rollback are by reference, so an implementer can replace both.
 */
using System.CodeDom.Compiler;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Web.Services.Protocols;
using System.Web.Services;
using System.Web.Services.Description;
namespace Microsoft.Provisioning.Providers {
		public interface IMpfLocalProxy {
				void ProcessRequest(ref string strXML, ref string[] rollbackData, string target);
				void PrepareRequest(ref string strXML, ref string[] rollbackData, string target);
				void CommitRequest(ref string strXML, ref string[] rollbackData, string target);
				void RollbackRequest(ref string strXML, ref string[] rollbackData, string target);
		}
}
