/*
 * Exposes the Managed SharePoint Hosting procedures as SOAP methods. Each method builds a base
 * request through Utilities, adds elements under request/data from its parameters, attaches basic
 * authentication when asked and returns the string from SubmitRequest. Methods that address a
 * single site throw when both site identifiers are empty, before anything is submitted. The role
 * methods also parse a caller-supplied users XML string and import its users root element into the
 * request.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.Services;
using System.Xml;
namespace MPSWS
{
	[WebService(Namespace="http://provisioning.microsoft.com/webservices", 
		Name="ManagedSharePoint",
		Description="Web service exposing methods of MPS Managed SharePoint namespace")]
	public class ManagedSharePoint : System.Web.Services.WebService
	{
		public ManagedSharePoint()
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
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );		
		}
		#endregion
		/// <summary>
		/// Requires siteName or target. The throw alone stops execution, so no else branch is
		/// needed. When both are given, target is added before siteName, followed by roleName and
		/// preferredDomainController.
		/// </summary>
		[WebMethod(Description="Add one or more users to a site group.")]
		public string AddUsersToRole(string orgLdapPath, string siteName, string target, 
			string roleName, string usersXmlString, string preferredDomainController,
			bool sendCredentials)
		{
			Utilities w = new Utilities();
			XmlDocument retReq = w.BuildBaseRequest("Managed SharePoint Hosting","AddUsersToRole");
			XmlDocument aUsers = new XmlDocument();
			XmlNode ndData = retReq.SelectSingleNode("request/data");
			try
			{
				w.AddNode(ndData,"org",orgLdapPath);
				if ( siteName.Length==0 && target.Length==0 ) 
					throw(new Exception("Must pass siteName or target!"));
			
				if ( target.Length > 0 )
					w.AddNode(ndData,"target",target);
				if ( siteName.Length > 0 )
					w.AddNode(ndData,"siteName",siteName);
			
				w.AddNode(ndData,"roleName",roleName);
				w.AddNode(ndData,"preferredDomainController",preferredDomainController);
				// usersXmlString is parsed with no emptiness check, so it must be a complete
				// document whose root element is users. Loading uses no resolver, so external
				// entities are not fetched.
				aUsers.XmlResolver = null;
				aUsers.Load(new System.IO.StringReader(usersXmlString));
				XmlNode ndChild = aUsers.SelectSingleNode("users");
				XmlNode importNode = retReq.ImportNode(ndChild,true);
				ndData.AppendChild(importNode);
			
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
		/// Every parameter is sent even when empty, and there is no identifier check. The three
		/// owner values go into a nested owner element rather than directly under data.
		/// </summary>
		[WebMethod(Description="Creates a SiteCollection for a specified customer.")]
		public string CreateCustomerSite(string orgLdapPath, string target, string siteName, 
			string site, string title, string description, string lcid, string userPrincipalName, 
			string ownerEmail, string ownerName,
			string preferredDomainController, string webTemplate, bool sendCredentials)
		{
			Utilities w = new Utilities();
			XmlDocument retReq = w.BuildBaseRequest("Managed SharePoint Hosting","CreateCustomerSite");
			XmlNode ndData = retReq.SelectSingleNode("request/data");
			try
			{
				w.AddNode(ndData,"org",orgLdapPath);
				w.AddNode(ndData,"target",target);
				w.AddNode(ndData,"siteName",siteName);
				w.AddNode(ndData,"site",site);
				w.AddNode(ndData,"title",title);
				w.AddNode(ndData,"description",description);
				// The element name is the upper-case LCID, while the parameter is lcid.
				w.AddNode(ndData,"LCID",lcid);
				w.AddNode(ndData,"preferredDomainController",preferredDomainController);
				w.AddNode(ndData,"webTemplate",webTemplate);
				// create owner node
				w.AddNode(ndData,"owner");
				XmlNode ndOwner = retReq.SelectSingleNode("request/data/owner");
				w.AddNode(ndOwner,"userPrincipalName",userPrincipalName);
				w.AddNode(ndOwner,"email",ownerEmail);
				w.AddNode(ndOwner,"name",ownerName);

				if ( sendCredentials == true )
				{
					w.AddBasicAuth(retReq);
				}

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
		/// Requires siteName or site. When both are non-empty, both are sent with siteName first.
		/// </summary>
		[WebMethod(Description="Deletes a SiteCollection for a specified customer.")]
		public string DeleteCustomerSite(string orgLdapPath, string siteName, 
			string site, string preferredDomainController, bool sendCredentials)
		{
			Utilities w = new Utilities();
			XmlDocument retReq = w.BuildBaseRequest("Managed SharePoint Hosting","DeleteCustomerSite");
			XmlNode ndData = retReq.SelectSingleNode("request/data");
			try
			{
				w.AddNode(ndData,"org",orgLdapPath);
				if ( siteName.Length==0 && site.Length==0 ) 
					throw(new Exception("Must pass siteName or site!"));
			
				if ( siteName.Length > 0 )
					w.AddNode(ndData,"siteName",siteName);
				if ( site.Length > 0 )
					w.AddNode(ndData,"site",site);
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
		/// <summary>
		/// Requires siteName or location. Either or both are added before
		/// preferredDomainController.
		/// </summary>
		[WebMethod(Description="Retrieves meta data for a specified SharePoint site.")]
		public string GetCustomerSite(string orgLdapPath, string siteName, string location,
			string preferredDomainController, bool sendCredentials)
		{
			Utilities w = new Utilities();
			XmlDocument retReq = w.BuildBaseRequest("Managed SharePoint Hosting","GetCustomerSite");
			XmlNode ndData = retReq.SelectSingleNode("request/data");
			try
			{
				w.AddNode(ndData,"org",orgLdapPath);
				if ( siteName.Length==0 && location.Length==0 ) 
					throw(new Exception("Must pass siteName or location!"));
			
				if ( siteName.Length > 0 )
					w.AddNode(ndData,"siteName",siteName);
				if ( location.Length > 0 )
					w.AddNode(ndData,"location",location);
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
		/// <summary>
		/// Sends only org and preferredDomainController, with optional credentials.
		/// </summary>
		[WebMethod(Description="Query all sites for an organization.")]
		public string QuerySitesByCustomer(string orgLdapPath, string preferredDomainController, 
			bool sendCredentials)
		{
			Utilities w = new Utilities();
			XmlDocument retReq = w.BuildBaseRequest("Managed SharePoint Hosting","QuerySitesByCustomer");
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
		/// <summary>
		/// Has the same structure and validation as AddUsersToRole, differing only in the procedure
		/// name and in the local document that holds the parsed users.
		/// </summary>
		[WebMethod(Description="Remove one or more users from a site group.")]
		public string RemoveUsersFromRole(string orgLdapPath, string siteName, string target, 
			string roleName, string usersXmlString, string preferredDomainController,
			bool sendCredentials)
		{
			Utilities w = new Utilities();
			XmlDocument retReq = w.BuildBaseRequest("Managed SharePoint Hosting","RemoveUsersFromRole");
			XmlDocument rUsers = new XmlDocument();
			XmlNode ndData = retReq.SelectSingleNode("request/data");
			try
			{
				w.AddNode(ndData,"org",orgLdapPath);
				if ( siteName.Length==0 && target.Length==0 ) 
					throw(new Exception("Must pass siteName or target!"));
			
				if ( target.Length > 0 )
					w.AddNode(ndData,"target",target);
				if ( siteName.Length > 0 )
					w.AddNode(ndData,"siteName",siteName);
			
				w.AddNode(ndData,"roleName",roleName);
				w.AddNode(ndData,"preferredDomainController",preferredDomainController);
				rUsers.XmlResolver = null;
				rUsers.Load(new System.IO.StringReader(usersXmlString));
				// The users root must be present, or the import has no node to copy.
				XmlNode ndChild = rUsers.SelectSingleNode("users");
				XmlNode importNode = retReq.ImportNode(ndChild,true);
				ndData.AppendChild(importNode);
			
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
