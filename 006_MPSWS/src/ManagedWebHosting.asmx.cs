/*
 * Exposes the Managed Web Hosting procedures as SOAP methods, one per procedure, and every method
 * follows the same path. Utilities builds a base request for the namespace and procedure, and the
 * method fills request/data with elements from its parameters. It then adds basic authentication
 * when sendCredentials is true and returns the string that SubmitRequest produces. Optional values
 * are left out when empty, and paired site identifiers throw if both are empty. XML-string
 * parameters are parsed into a separate document, and their root element is imported under data.
 * No state is shared between calls, because each method creates its own Utilities and request.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.Services;
using System.Xml;
namespace MPSWS
{
	[WebService(Namespace="http://provisioning.microsoft.com/webservices", 
		Name="ManagedWebHosting",
		Description="Web service exposing methods of MPS Managed Web Hosting namespace")]
	public class ManagedWebHosting : System.Web.Services.WebService
	{
		public ManagedWebHosting()
		{
			//CODEGEN: This call is required by the ASP.NET Web Services Designer
			InitializeComponent();
		}
		#region Component Designer generated code
		//Required by the Web Services Designer 
		private IContainer components =null;
		
		private void InitializeComponent()
		{
		}
		/// <summary>
		/// components is never assigned beyond null, because InitializeComponent does nothing, so
		/// in practice only base.Dispose runs.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );		
		}
		#endregion
		
		/// <summary>
		/// Builds a CreateCustomerWebSite request. The fixed values are always sent, even when
		/// empty, and serverBindingsXmlString is mandatory. webDirName, logDirName, uncUserPass,
		/// serverComment and propertiesXmlString are added only when non-empty. The children of
		/// data appear in the order of the AddNode and AppendChild calls below, so serverBindings
		/// sits between webRootPath and webSiteName.
		/// </summary>
		[WebMethod(Description="Provisions a hosted web site for a specific customer in both " +
			"shared and dedicated environments.")]
		public string CreateCustomerWebSite(string orgLdapPath, string webServerName, string webRootShare,
			string webRootPath, string serverBindingsXmlString, string webSiteName,
			string preferredDomainController, string serverAutoStart, string frontpageExtendWeb,
			string ftpSiteName, string anonymousUserPass, string allowChangeToLogFiles,
			string webDirName, string logDirName, string uncUserPass, 
			string propertiesXmlString, string serverComment,
			bool sendCredentials)
		{
			Utilities w = new Utilities();
			XmlDocument retReq = w.BuildBaseRequest("Managed Web Hosting","CreateCustomerWebSite");
			// These separate documents hold the parsed bindings and properties strings until their
			// root elements are imported into retReq.
			XmlDocument sBindings = new XmlDocument();
			XmlDocument iProps = new XmlDocument();
			XmlNode ndData = retReq.SelectSingleNode("request/data");
			try
			{
				w.AddNode(ndData,"org",orgLdapPath);
				w.AddNode(ndData,"webServerName",webServerName);
				w.AddNode(ndData,"webRootShare",webRootShare);
				w.AddNode(ndData,"webRootPath",webRootPath);
				// An empty bindings string is rejected before anything is submitted. The exception
				// leaves the web method, because the finally block only clears locals, so the
				// caller receives a SOAP fault instead of a response string.
				if(serverBindingsXmlString.Length<=0)
					throw(new Exception("Missing required input parameter: serverBindingsXmlString!"));
				else
				{
					// With no resolver, Load does not fetch DTDs or external entities referenced
					// by the caller's string.
					sBindings.XmlResolver = null;
					sBindings.Load(new System.IO.StringReader(serverBindingsXmlString));
					// The string's root element must be named serverBindings, because
					// SelectSingleNode on the document matches only the top-level element and a
					// null result makes the import fail. ImportNode with deep set to true copies
					// the whole subtree into retReq so it can be appended.
					XmlNode ndbindChild = sBindings.SelectSingleNode("serverBindings");
					XmlNode importbindNode = retReq.ImportNode(ndbindChild,true); 
					ndData.AppendChild(importbindNode);
				}
				
				w.AddNode(ndData,"webSiteName",webSiteName);
				w.AddNode(ndData,"preferredDomainController",preferredDomainController);
				w.AddNode(ndData,"serverAutoStart",serverAutoStart);
				w.AddNode(ndData,"frontpageExtendWeb",frontpageExtendWeb);
				w.AddNode(ndData,"ftpSiteName",ftpSiteName);
				w.AddNode(ndData,"anonymousUserPass",anonymousUserPass);
				w.AddNode(ndData,"allowChangeToLogFiles",allowChangeToLogFiles);
				// These four text values are omitted when empty rather than sent as empty
				// elements.
				if (webDirName.Length>0)
					w.AddNode(ndData,"webDirName",webDirName);
				if (logDirName.Length>0)
					w.AddNode(ndData,"logDirName",logDirName);
				if (uncUserPass.Length>0)
					w.AddNode(ndData,"uncUserPass",uncUserPass);
				if (serverComment.Length>0)
					w.AddNode(ndData,"serverComment",serverComment);
				// Properties take the same parse-and-import path as the bindings but are optional.
				// When given, the root element must be properties.
				if (propertiesXmlString.Length>0)
				{
					iProps.XmlResolver = null;
					iProps.Load(new System.IO.StringReader(propertiesXmlString));
					XmlNode ndpropChild = iProps.SelectSingleNode("properties");
					XmlNode importpropNode = retReq.ImportNode(ndpropChild,true); 
					ndData.AppendChild(importpropNode);
				}
				// Credentials are attached only when the caller asks. The finished request is then
				// submitted and its string result returned unchanged.
				if ( sendCredentials == true )
					w.AddBasicAuth(retReq);
				return w.SubmitRequest(retReq);
			}
			finally
			{
				w = null;
				retReq = null;
				ndData = null;
			}
		}

		/// <summary>
		/// Sends a ControlCustomerWebSite request that identifies the site by webSiteName,
		/// location, or both. org, preferredDomainController and serverState are always included as
		/// given.
		/// </summary>
		[WebMethod(Description="Start, stop, or pause a specified Web, FTP, NNTP, SMTP, or POP3 Service.")]
		public string ControlCustomerWebSite(string orgLdapPath, string preferredDomainController,
			string webSiteName, string location, string serverState, bool sendCredentials)
		{
			Utilities w = new Utilities();
			XmlDocument retReq = w.BuildBaseRequest("Managed Web Hosting","ControlCustomerWebSite");
			XmlNode ndData = retReq.SelectSingleNode("request/data");
			try
			{
				w.AddNode(ndData,"org",orgLdapPath);
				w.AddNode(ndData,"preferredDomainController",preferredDomainController);
				// At least one identifier is required, and when both are non-empty both elements
				// are sent. For example, an empty webSiteName with a non-empty location adds only
				// a location element.
				if ( webSiteName.Length==0 && location.Length==0 ) 
					throw(new Exception("You must pass either webSiteName or location!"));
				else
				{
					if ( webSiteName.Length>0 )
						w.AddNode(ndData,"webSiteName",webSiteName);
					if ( location.Length>0 )
						w.AddNode(ndData,"location",location);
				}
				w.AddNode(ndData,"serverState",serverState);
				if ( sendCredentials == true )
					w.AddBasicAuth(retReq);
				return w.SubmitRequest(retReq);
			}
			finally
			{
				w = null;
				retReq = null;
				ndData = null;
			}
		}
		/// <summary>
		/// Sends webServerName and appPoolId unconditionally, plus an optional properties block. An
		/// empty propertiesXmlString skips parsing entirely.
		/// </summary>
		[WebMethod(Description="Creates an application pool.")]
		public string CreateAppPool(string webServerName, string appPoolId,
			string propertiesXmlString, bool sendCredentials)
		{
			Utilities w = new Utilities();
			XmlDocument retReq = w.BuildBaseRequest("Managed Web Hosting","CreateAppPool");
			XmlNode ndData = retReq.SelectSingleNode("request/data");
			XmlDocument aProps = new XmlDocument();
			try
			{
				w.AddNode(ndData,"webServerName",webServerName);
				w.AddNode(ndData,"appPoolId",appPoolId);
				if (propertiesXmlString.Length>0)
				{
					aProps.XmlResolver = null;
					aProps.Load(new System.IO.StringReader(propertiesXmlString));
					// When a properties string is given, its root must be properties or the import
					// has nothing to copy.
					XmlNode ndpropChild = aProps.SelectSingleNode("properties");
					XmlNode importpropNode = retReq.ImportNode(ndpropChild,true); 
					ndData.AppendChild(importpropNode);
				}
				if ( sendCredentials == true )
					w.AddBasicAuth(retReq);
				return w.SubmitRequest(retReq);
			}
			finally
			{
				w = null;
				retReq = null;
				ndData = null;
			}
		}
		/// <summary>
		/// Identifies the site by webSiteName, webSitePath or both, and at least one is required.
		/// org and preferredDomainController are always sent.
		/// </summary>
		[WebMethod(Description="Deletes a hosted web site and associated directory structure " +
			"for a specified customer.")]
		public string DeleteCustomerWebSite(string orgLdapPath, string webSiteName, string webSitePath,
			string preferredDomainController, string archiveShare, bool sendCredentials)
		{
			Utilities w = new Utilities();
			XmlDocument retReq = w.BuildBaseRequest("Managed Web Hosting","DeleteCustomerWebSite");
			XmlNode ndData = retReq.SelectSingleNode("request/data");
			try
			{
				w.AddNode(ndData,"org",orgLdapPath);
				if ( webSiteName.Length==0 && webSitePath.Length==0 ) 
					throw(new Exception("Must pass webSiteName or webSitePath!"));
				else
				{
					if (webSiteName.Length>0)
						w.AddNode(ndData,"webSiteName",webSiteName);
					if (webSitePath.Length>0)
						w.AddNode(ndData,"webSitePath",webSitePath);
				}
				w.AddNode(ndData,"preferredDomainController",preferredDomainController);
				// An empty archiveShare leaves the element out entirely instead of sending it
				// blank.
				if (archiveShare.Length>0)
					w.AddNode(ndData,"archiveShare",archiveShare);
				if ( sendCredentials == true )
					w.AddBasicAuth(retReq);
				return w.SubmitRequest(retReq);
			}
			finally
			{
				w = null;
				retReq = null;
				ndData = null;
			}
		}
		/// <summary>
		/// Both identifiers are always sent, and empty values are not checked locally.
		/// </summary>
		[WebMethod(Description="Deletes an application pool.")]
		public string DeleteAppPool(string webServerName, string appPoolId, bool sendCredentials)
		{
			Utilities w = new Utilities();
			XmlDocument retReq = w.BuildBaseRequest("Managed Web Hosting","DeleteAppPool");
			XmlNode ndData = retReq.SelectSingleNode("request/data");
			try
			{
				w.AddNode(ndData,"webServerName",webServerName);
				w.AddNode(ndData,"appPoolId",appPoolId);
				if ( sendCredentials == true )
					w.AddBasicAuth(retReq);
				return w.SubmitRequest(retReq);
			}
			finally
			{
				w = null;
				retReq = null;
				ndData = null;
			}
		}
		/// <summary>
		/// Combines the rule that webSiteName or location is required with an optional properties
		/// block and an optional keys value.
		/// </summary>
		[WebMethod(Description="Provides a simple pass-through mechanism to the IIS Provider::GetProperties " +
			"procedure.")]
		public string GetCustomerWebSiteProperties(string orgLdapPath, string webSiteName,
			string location, string preferredDomainController, 
			string propertiesXmlString, string keys, bool sendCredentials)
		{
			Utilities w = new Utilities();
			XmlDocument retReq = w.BuildBaseRequest("Managed Web Hosting","GetCustomerWebSiteProperties");
			XmlNode ndData = retReq.SelectSingleNode("request/data");
			XmlDocument oProps = new XmlDocument();
			try
			{
				w.AddNode(ndData,"org",orgLdapPath);
				w.AddNode(ndData,"preferredDomainController",preferredDomainController);
				if ( webSiteName.Length==0 && location.Length==0 ) 
					throw(new Exception("Must pass webSiteName or location!"));
				else
				{
					if (webSiteName.Length>0)
						w.AddNode(ndData,"webSiteName",webSiteName);
					if ( location.Length>0 )
						w.AddNode(ndData,"location",location);
				}
				if (propertiesXmlString.Length>0)
				{
					oProps.XmlResolver = null;
					oProps.Load(new System.IO.StringReader(propertiesXmlString));
					XmlNode ndpropChild = oProps.SelectSingleNode("properties");
					XmlNode importpropNode = retReq.ImportNode(ndpropChild,true); 
					ndData.AppendChild(importpropNode);
				}
				// keys is sent as a single text element, not parsed as XML.
				if (keys.Length>0)
					w.AddNode(ndData,"keys",keys);
				if ( sendCredentials == true )
					w.AddBasicAuth(retReq);
				return w.SubmitRequest(retReq);
			}
			finally
			{
				w = null;
				retReq = null;
				ndData = null;
			}
		}
		/// <summary>
		/// Only org, the site identifiers and preferredDomainController are always sent. Every
		/// other setting is added only when non-empty, so an empty parameter leaves that setting
		/// out of the request. Bindings are optional here, whereas CreateCustomerWebSite throws
		/// when they are missing.
		/// </summary>
		[WebMethod(Description="Modifies an existing hosted web site.")]
		public string ModifyCustomerWebSite(string orgLdapPath, string webSiteName,
			string location, string preferredDomainController, string frontpageExtendWeb,
			string anonymousUserPass, string uncUserPass,
			string serverBindingsXmlString, string propertiesXmlString, string keys,
			bool sendCredentials)
		{
			Utilities w = new Utilities();
			XmlDocument retReq = w.BuildBaseRequest("Managed Web Hosting","ModifyCustomerWebSite");
			XmlDocument oBindings = new XmlDocument();
			XmlDocument oProps = new XmlDocument();
			XmlNode ndData = retReq.SelectSingleNode("request/data");
			try
			{
				w.AddNode(ndData,"org",orgLdapPath);
				if ( webSiteName.Length==0 && location.Length==0 ) 
					throw(new Exception("Must pass webSiteName or location!"));
				else
				{
					if (webSiteName.Length>0)
						w.AddNode(ndData,"webSiteName",webSiteName);
					if (location.Length>0)
						w.AddNode(ndData,"location",location);
				}
				w.AddNode(ndData,"preferredDomainController",preferredDomainController);
				if (frontpageExtendWeb.Length>0)
					w.AddNode(ndData,"frontpageExtendWeb",frontpageExtendWeb);
				if (anonymousUserPass.Length>0)
					w.AddNode(ndData,"anonymousUserPass",anonymousUserPass);
				if (uncUserPass.Length>0)
					w.AddNode(ndData,"uncUserPass",uncUserPass);
				// Bindings are imported before properties, so when both are given serverBindings
				// precedes properties under data.
				if (serverBindingsXmlString.Length>0)
				{
					oBindings.XmlResolver = null;
					oBindings.Load(new System.IO.StringReader(serverBindingsXmlString));
					XmlNode ndbindChild = oBindings.SelectSingleNode("serverBindings");
					XmlNode importbindNode = retReq.ImportNode(ndbindChild,true); 
					ndData.AppendChild(importbindNode);
				}
				if (propertiesXmlString.Length>0)
				{
					oProps.XmlResolver = null;
					oProps.Load(new System.IO.StringReader(propertiesXmlString));
					XmlNode ndpropChild = oProps.SelectSingleNode("properties");
					XmlNode importpropNode = retReq.ImportNode(ndpropChild,true); 
					ndData.AppendChild(importpropNode);
				}
				if (keys.Length>0)
					w.AddNode(ndData,"keys",keys);
				if ( sendCredentials == true )
					w.AddBasicAuth(retReq);
				return w.SubmitRequest(retReq);
			}
			finally
			{
				w = null;
				retReq = null;
				ndData = null;
			}
		}
		/// <summary>
		/// Sends only org and preferredDomainController, with optional credentials.
		/// </summary>
		[WebMethod(Description="Provides a simple pass-through mechanism to the IIS Provider::SetProperties " +
			"procedure.")]
		public string QuerySitesByCustomer(string orgLdapPath, string preferredDomainController, bool sendCredentials)
		{
			Utilities w = new Utilities();
			XmlDocument retReq = w.BuildBaseRequest("Managed Web Hosting","QuerySitesByCustomer");
			XmlDocument nProps = new XmlDocument();
			XmlNode ndData = retReq.SelectSingleNode("request/data");
			try
			{
				w.AddNode(ndData,"org",orgLdapPath);
				w.AddNode(ndData,"preferredDomainController",preferredDomainController);
				if ( sendCredentials == true )
					w.AddBasicAuth(retReq);
				return w.SubmitRequest(retReq);
			}
			finally
			{
				w = null;
				retReq = null;
				ndData = null;
			}
		}
	}
}
