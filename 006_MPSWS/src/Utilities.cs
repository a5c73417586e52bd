/*
 * Assembles a request document step by step: BuildBaseRequest makes the root, AddNode appends
 * child elements with optional attributes and text, and AddBasicAuth adds the caller's Basic
 * credentials. SubmitRequest hands the serialized XML to a new Engine each time, and its checking
 * overloads parse the reply.
 */
using System;
using System.Collections;
using System.Text;
using System.Web;
using System.Xml;
using ProvisioningEngine;

namespace MPSWS
{
	/// <summary>
	/// Builds the provisioning requests of the web methods and submits them to the engine.
	/// A request is &lt;request namespace="..." procedure="..."&gt;&lt;data/&gt;&lt;/request&gt;; the engine
	/// answers with a &lt;response&gt; whose response/error element, when present, carries its error text.
	/// </summary>
	public class Utilities
	{
		public XmlDocument BuildBaseRequest(string namespaceName, string procedure)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement request = doc.CreateElement("request");
			request.SetAttribute("namespace", namespaceName);
			request.SetAttribute("procedure", procedure);
			doc.AppendChild(request);
			AddNode(request, "data");
			return doc;
		}

		public void AddNode(XmlNode parent, string name)
		{
			AddNode(parent, name, null, null);
		}

		public void AddNode(XmlNode parent, string name, string value)
		{
			AddNode(parent, name, null, value);
		}

		public void AddNode(XmlNode parent, string name, Hashtable attributes, string value)
		{
			// Elements are created through parent.OwnerDocument, so parent must be a node inside a
			// document; attribute values pass through Convert.ToString, and a null value leaves
			// the element empty.
			XmlElement node = parent.OwnerDocument.CreateElement(name);
			if (attributes != null)
				foreach (DictionaryEntry a in attributes)
					node.SetAttribute((string)a.Key, Convert.ToString(a.Value));
			if (value != null)
				node.InnerText = value;
			parent.AppendChild(node);
		}

		/// <summary>
		/// Adds the HTTP Basic credentials of the current web request as request/credentials.
		/// </summary>
		public void AddBasicAuth(XmlDocument request)
		{
			HttpContext context = HttpContext.Current;
			string header = context == null ? null : context.Request.Headers["Authorization"];
			if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
				return;
			// Substring(6) skips "Basic "; a value that is not Base64 makes FromBase64String
			// throw.
			string pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
			int colon = pair.IndexOf(':');
			if (colon < 0)
				return;
			XmlNode credentials = request.DocumentElement.AppendChild(request.CreateElement("credentials"));
			Hashtable noLog = new Hashtable();
			noLog.Add("do-not-log", "1");
			// The pair is split at the first colon, so u:p:q gives user u and password p:q; the
			// password element carries do-not-log=1.
			AddNode(credentials, "user", pair.Substring(0, colon));
			AddNode(credentials, "password", noLog, pair.Substring(colon + 1));
		}

		public string SubmitRequest(XmlDocument request)
		{
			return new Engine().Submit(request.OuterXml);
		}

		public bool SubmitRequest(XmlDocument request, out string errorReturn)
		{
			XmlDocument response = new XmlDocument();
			return SubmitRequest(request, ref response, out errorReturn);
		}

		public bool SubmitRequest(XmlDocument request, ref XmlDocument response, out string errorReturn)
		{
			// The caller's document is reloaded with the reply, and malformed XML in the reply
			// makes LoadXml throw; errorReturn is empty and the result is true only when no
			// response/error element exists.
			response.LoadXml(SubmitRequest(request));
			XmlNode error = response.SelectSingleNode("response/error");
			errorReturn = error == null ? "" : error.InnerText;
			return error == null;
		}
	}
}
