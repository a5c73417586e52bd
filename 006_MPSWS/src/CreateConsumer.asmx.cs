/*
 * Exposes three SOAP web methods that each turn their arguments into one MPS request for the
 * "Hosted Exchange" namespace and return the response string unchanged. Each method gets a base
 * request from BuildBaseRequest, looks up request/data, passes its arguments to AddNode in call
 * order and then calls SubmitRequest. Optional string arguments are skipped when empty.
 * Caller-supplied XML fragments are parsed into separate documents and imported into the request.
 * Nothing is shared between calls, because each call creates its own Utilities and documents.
 */
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.Services;
using System.IO;
using System.Security.Principal;
using System.EnterpriseServices;
using System.Xml;
using System.Management;
using System.Security.Permissions;
using System.Security;

namespace MPSWS
{
	/// <summary>
	/// The namespace and name set here are what SOAP clients bind to, so changing them changes the
	/// service contract.
	/// </summary>
	[WebService(	Namespace="http://provisioning.microsoft.com/webservices",
		Name="CreateConsumer",
		Description="Web service exposing methods of MPS Exchange Hosting namespace")]
	public class CreateConsumer : WebService
	{		
		/// <summary>
		/// Nothing ever assigns this field, because InitializeComponent is empty, so Dispose only
		/// reaches base.Dispose.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		public CreateConsumer()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{}

		/// <summary>
		/// Dispose the component.  This cleans up things like listeners and connections.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
    /// <summary>
    /// Container, userPrincipalName, sAMAccountName and preferredDomainController are always sent.
    /// The name, alias, plan and password fields are sent only when non-empty. A null in any
    /// length-checked argument throws at .Length instead of being skipped.
    /// </summary>
    [WebMethod(Description="Creates a consumer user. Returns the MPS response string.")]
		public string CreateConsumerUser (	string container, 
			string userPrincipalName, 
			string proxyAddressesXmlStr, 
			string samAccountName,
			string displayName,
			string givenName,
			string alias,
			string sn,
			string planName,
			string newPassword,
			string propertiesXmlStr,
			string preferredDomainController )
		{
			Utilities u = new Utilities();
			
			// Create base request section
			XmlDocument reqDoc = u.BuildBaseRequest("Hosted Exchange", "CreateConsumerUser");
			// Every element below goes under this node, so the document from BuildBaseRequest must
			// contain a request/data path.
			XmlNode dataNode = reqDoc.SelectSingleNode("request/data");
			
			// Use temp DOM for 'create user'
			XmlDocument newDoc = new XmlDocument();
			// With no resolver, Load does not fetch external DTDs or entities referenced by the
			// caller's XML strings.
			newDoc.XmlResolver = null;
			XmlDocument proxyAddressesDoc = new XmlDocument();
			proxyAddressesDoc.XmlResolver = null;
			
			// Holds the do-not-log entry that is passed only with the password value, so no other
			// field carries it.
			Hashtable hashTableNoLogAvailable = new Hashtable();

			try
			{
				// Add nodes
				u.AddNode(dataNode, "container", container);
				u.AddNode(dataNode, "userPrincipalName", userPrincipalName);
				u.AddNode(dataNode, "sAMAccountName", samAccountName);
				if (displayName.Length > 0)	u.AddNode(dataNode, "displayName", displayName); 
				if (givenName.Length > 0)	u.AddNode(dataNode, "givenName", givenName); 
				if (sn.Length > 0) u.AddNode(dataNode, "sn", sn);
				if (alias.Length > 0) u.AddNode(dataNode, "alias", alias); 
				if (planName.Length > 0) u.AddNode(dataNode, "planName", planName); 
				if (newPassword.Length > 0) 
				{
					hashTableNoLogAvailable.Add("do-not-log", "1");
					// This overload takes the Hashtable with the value, so the do-not-log entry
					// travels with newPassword alone.
					u.AddNode(dataNode, "newPassword", hashTableNoLogAvailable, newPassword); 
				}
				
				

				// The string must parse as XML with a top-level properties element. Otherwise
				// SelectSingleNode returns null and there is nothing to import.
				if (propertiesXmlStr.Length > 0)
				{	
					// Create properties node
					newDoc.Load(new StringReader(propertiesXmlStr));
					// A node from newDoc cannot be appended to reqDoc directly, so ImportNode
					// makes a deep copy owned by reqDoc first.
					XmlNode newXmlNode = newDoc.SelectSingleNode("properties");
					
					// Import node
					XmlNode importAccountNode = reqDoc.ImportNode(newXmlNode, true);
					
					// Add node to document
					dataNode.AppendChild(importAccountNode);
				}

				if (proxyAddressesXmlStr.Length > 0){
					// These are the same load, import and append steps as for properties, but the
					// root element must be proxyAddresses.
					proxyAddressesDoc.Load(new StringReader(proxyAddressesXmlStr));
					XmlNode importProxyAddressesNode = reqDoc.ImportNode( proxyAddressesDoc.SelectSingleNode("proxyAddresses"), true );
					dataNode.AppendChild(importProxyAddressesNode);
				}

				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);

				// The finally block runs after this value is computed, so its null assignments do
				// not change what is returned.
				return u.SubmitRequest(reqDoc);
			}
							
			finally
			{
				// Clean up
				u=null;
				reqDoc=null;
				dataNode=null;
				newDoc=null;
				proxyAddressesDoc=null;
			}
		}

		/// <summary>
		/// The procedure submitted is GetOrganizationAvailablePlans, and ldapPath is sent as the
		/// path element.
		/// </summary>
		[WebMethod(Description="Gets list of available plans. Returns the MPS response string.")]
		public string GetAvailablePlans(
			string ldapPath,
			string preferredDomainController)
		{
			Utilities u = new Utilities();
			// Create base request section
			XmlDocument reqDoc = u.BuildBaseRequest("Hosted Exchange", "GetOrganizationAvailablePlans");
			XmlNode dataNode = reqDoc.SelectSingleNode("request/data");
			
			try
			{
				// Add nodes
				u.AddNode(dataNode, "path", ldapPath);
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
				
				return u.SubmitRequest(reqDoc);
			}		
			finally
			{
				// Clean up
				u=null;
				reqDoc=null;
				dataNode=null;
			}
		}

		/// <summary>
		/// Each filter is added only when non-empty. For example, statusTypeName "" and
		/// categoryName "" with planTypeName "X" sends only planTypeName and
		/// preferredDomainController.
		/// </summary>
		[WebMethod(Description="Gets list of plans. Returns the MPS response string.")]
		public string GetPlans(
			string statusTypeName,
			string categoryName,
			string planTypeName,
			string preferredDomainController)
		{
			Utilities u = new Utilities();
			// Create base request section
			XmlDocument reqDoc = u.BuildBaseRequest("Hosted Exchange", "GetPlans");
			XmlNode dataNode = reqDoc.SelectSingleNode("request/data");
			
			try
			{
				// Add child nodes
				if (statusTypeName.Length >0) 
					u.AddNode(dataNode, "statusTypeName", statusTypeName);
                if (categoryName.Length > 0) 
					u.AddNode(dataNode, "categoryName", categoryName);
                if (planTypeName.Length >0) 
					u.AddNode(dataNode, "planTypeName", planTypeName);
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);

				return u.SubmitRequest(reqDoc);
			}		
			finally
			{
				// Clean up
				u=null;
				reqDoc=null;
				dataNode=null;
			}
		}
	}
}
