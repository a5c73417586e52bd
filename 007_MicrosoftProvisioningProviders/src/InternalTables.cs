/*
 * Holds two shared Hashtable fields that start as null; nothing here creates or fills them.
 */
using System.CodeDom.Compiler;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Web.Services.Protocols;
using System.Web.Services;
using System.Web.Services.Description;
internal class InternalTables {
		#pragma warning disable 1591
		internal static System.Collections.Hashtable FirstTable;
		internal static System.Collections.Hashtable SecondTable;
		#pragma warning restore 1591
}
