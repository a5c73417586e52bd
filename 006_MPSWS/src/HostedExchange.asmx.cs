/*
 * Exposes Hosted Exchange provisioning operations as SOAP web methods. Each one translates its
 * arguments into one MPS request and returns the response string unchanged. Every method follows
 * the same sequence: BuildBaseRequest with the procedure name, lookup of request/data, AddNode
 * calls in the order the elements should appear, optional import of caller-supplied XML fragments,
 * and then SubmitRequest. Several methods read the EnableEventSink app setting to decide whether
 * to add an empty SMTP-domain flag element. Some also call AddBasicAuth on the whole request just
 * before submitting. Password values go through an AddNode overload carrying a do-not-log entry,
 * and each call builds its own Utilities and documents.
 */
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.Services;
using System.Globalization;
using System.IO;
using System.Security.Principal;
using System.EnterpriseServices;
using System.Xml;
using System.Management;
using System.Security.Permissions;
using System.Security;
using System.Configuration;


namespace MPSWS
{	
	[WebService(Namespace="http://provisioning.microsoft.com/webservices",
		Name="HostedExchange",
		Description="Web service exposing methods of MPS Exchange Hosting namespace")]
	
	public class HostedExchange : System.Web.Services.WebService
	{	
		/// <summary>
		/// Nothing ever assigns this field, because InitializeComponent is empty, so Dispose only
		/// reaches base.Dispose.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
	
		public HostedExchange()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Sends path, preferredDomainController and SMTPDomain without calling AddBasicAuth.
		/// </summary>
		[WebMethod(Description="Add an additional domain to a hosted organization.")]
		public string CreateSMTPDomain (string ldapPath, 
			string preferredDomainController, 
			string smtpDomain)
		{
			Utilities u = new Utilities();

			// Create base request section
			XmlDocument reqDoc = u.BuildBaseRequest("Hosted Exchange", "CreateSMTPDomain");
			// AppSettings returns null for a missing key. Null never equals "0", so without the
			// setting the flag element is simply omitted.
			string sEnableEventSink = ConfigurationSettings.AppSettings["EnableEventSink"];
			string sNotEventSink = "0";
			XmlNode dataNode = reqDoc.SelectSingleNode("request/data");

			try
			{
				// Add nodes
				u.AddNode(dataNode, "path",  ldapPath);
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
				u.AddNode(dataNode, "SMTPDomain", smtpDomain);
				// Only the exact string "0" adds the empty createSMTPDomain element. A value of
				// "1", an empty value or any other value sends the request without it.
				if (sEnableEventSink == sNotEventSink)
				{
					u.AddNode(dataNode, "createSMTPDomain");
				}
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

		[WebMethod(Description="Delete a specified SMTPDomain from a hosted organization.")]
		public string DeleteSMTPDomain (string ldapPath, 
			string preferredDomainController,
			string smtpDomain)
		{
			Utilities u = new Utilities();
			// Create base request section
			XmlDocument reqDoc = u.BuildBaseRequest("Hosted Exchange", "DeleteSMTPDomain");
			string sEnableEventSink = ConfigurationSettings.AppSettings["EnableEventSink"];
			string sNotEventSink = "0";
			XmlNode dataNode = reqDoc.SelectSingleNode("request/data");

			try
			{
				// Add nodes
				u.AddNode(dataNode, "path",  ldapPath);
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
				u.AddNode(dataNode, "SMTPDomain", smtpDomain);
				// Follows the same rule as the create method: the empty deleteSMTPDomain element
				// is added only when EnableEventSink is exactly "0".
				if (sEnableEventSink == sNotEventSink)
				{
					u.AddNode(dataNode, "deleteSMTPDomain");
				}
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

		[WebMethod(Description="Add a proxy address to a specified user.")]
		public string CreateSMTPProxyAddress (string ldapPath,
			string preferredDomainController,
			string proxyAddress,
			bool setPrimary)
		{
			Utilities u = new Utilities();
			// Create base request section
			XmlDocument reqDoc = u.BuildBaseRequest("Hosted Exchange", "CreateSMTPProxyAddress");
			XmlNode dataNode = reqDoc.SelectSingleNode("request/data");
			
			// Used only in the setPrimary branch, where it carries setPrimary=1 into the AddNode
			// overload that takes a Hashtable.
			Hashtable setPrimaryTable = new Hashtable();

			try
			{
				// Add nodes
				u.AddNode(dataNode, "path",  ldapPath);
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
				
				// Set Primary tag
				if (setPrimary){
					// When setPrimary is true, proxyAddress is sent with a setPrimary entry of
					// "1". When it is false, the plain overload is used and no setPrimary entry is
					// sent at all, not even "0".
					setPrimaryTable.Add("setPrimary", "1");
					u.AddNode(dataNode, "proxyAddress", setPrimaryTable, proxyAddress);
				}else{
					u.AddNode(dataNode, "proxyAddress", proxyAddress);
				}
						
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

		[WebMethod(Description="Remove a proxy address from a specified user.")]
		public string DeleteSMTPProxyAddress (string ldapPath,
			string preferredDomainController,
			string proxyAddress)
		{
			Utilities u = new Utilities();
			// Create base request section
			XmlDocument reqDoc = u.BuildBaseRequest("Hosted Exchange", "DeleteSMTPProxyAddress");
			XmlNode dataNode = reqDoc.SelectSingleNode("request/data");

			try
			{
				// Add nodes
				u.AddNode(dataNode, "path",  ldapPath);
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
				u.AddNode(dataNode, "proxyAddress", proxyAddress);
						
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

		[WebMethod(Description="Delete a consumer user. Returns the MPS response string.")]
		public string DeleteConsumerUser (
			string ldapPath,
			string preferredDomainController)
		{
			// Calling .ToString() on a missing key throws NullReferenceException before any
			// request is built. This method therefore requires EnableEventSink to be configured,
			// unlike the SMTP domain methods.
			string sEnableEventSink = ConfigurationSettings.AppSettings["EnableEventSink"].ToString();
			string sNotEventSink = "0";

			Utilities u = new Utilities();
			// Create base request section
			XmlDocument reqDoc = u.BuildBaseRequest("Hosted Exchange", "DeleteConsumerUser");
			XmlNode dataNode = reqDoc.SelectSingleNode("request/data");


			try
			{
				// Add nodes
				u.AddNode(dataNode, "path",  ldapPath);
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
			
				// Deleting a consumer user adds the deleteSMTPDomain element under the same "0"
				// rule used by DeleteSMTPDomain.
				if (sEnableEventSink == sNotEventSink)
				{
					u.AddNode(dataNode, "deleteSMTPDomain");
				}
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

		[WebMethod(Description="Create a consumer vanity domain. Returns the MPS response string.")]
		public string CreateConsumerVanityDomain (
			string ldapPath,
			string userName,
			string smtpDomain,
			string preferredDomainController)
			{
			// As in DeleteConsumerUser, a missing EnableEventSink key throws here instead of being
			// treated as "not 0".
			string sEnableEventSink = ConfigurationSettings.AppSettings["EnableEventSink"].ToString();
			string sNotEventSink = "0";

			Utilities u = new Utilities();
			// Create base request section
			XmlDocument reqDoc = u.BuildBaseRequest("Hosted Exchange", "CreateConsumerVanityDomain");
			XmlNode dataNode = reqDoc.SelectSingleNode("request/data");

			try
			{
				// Add nodes
				u.AddNode(dataNode, "path",  ldapPath);
				// The userName argument is sent as the name element.
				u.AddNode(dataNode, "name",  userName);
				u.AddNode(dataNode, "SMTPDomain", smtpDomain);
				if (sEnableEventSink == sNotEventSink)
				{
					// Elements appear in the order AddNode is called, so the flag sits between
					// SMTPDomain and preferredDomainController.
					u.AddNode(dataNode, "createSMTPDomain");
				}
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
				// AddBasicAuth is given the whole document rather than the data node, and it runs
				// after every data element has been added.
				u.AddBasicAuth(reqDoc);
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

		[WebMethod(Description="Creates a business organization. Returns the MPS response string.")]
		public string CreateBusinessOrganization (string container, 
			string name,
			string mailstoreMegabytes,
			string publicstoreMegabytes,
			string SmtpDomain,
			string description,
			string propertiesXmlStr,
			string availablePlansXmlString,
			string preferredDomainController)
		{
			string sEnableEventSink = ConfigurationSettings.AppSettings["EnableEventSink"];
			string sEnableMapi = ConfigurationSettings.AppSettings["EnableMapi"];
			string sNotEventSink = "0";
			// The value "1" is written as the shared child of mailStore only. publicStore gets
			// megabytes alone.
			string sTextShared = "1";
			Utilities u = new Utilities();
			// Create base request section
			XmlDocument reqDoc = u.BuildBaseRequest("Hosted Exchange", "CreateBusinessOrganization");		
			XmlDocument newDoc = new XmlDocument();
			newDoc.XmlResolver = null;
			XmlDocument availablePlansDoc = new XmlDocument();
			availablePlansDoc.XmlResolver = null;
			XmlNode dataNode = reqDoc.SelectSingleNode("request/data");

			try
			{
				// Add nodes
				u.AddNode(dataNode, "container",  container);
				u.AddNode(dataNode, "name",  name);
				u.AddNode(dataNode, "SMTPDomain", SmtpDomain);
				// For example, mailstoreMegabytes "500" with publicstoreMegabytes "" sends a
				// mailStore element with megabytes 500 and shared 1, and no publicStore. Sizes are
				// passed through as strings without numeric checks.
				if (mailstoreMegabytes.Length >0)
				{
					u.AddNode(dataNode, "mailStore");
					// This lookup works because AddNode has just created mailStore under
					// request/data. SelectSingleNode returns the first match, and only one is
					// added.
					XmlNode mailstoreNode = reqDoc.SelectSingleNode("request/data/mailStore");
					u.AddNode(mailstoreNode, "megabytes", mailstoreMegabytes);
					u.AddNode(mailstoreNode, "shared", sTextShared);
				}
				if (publicstoreMegabytes.Length > 0)
				{
					u.AddNode(dataNode, "publicStore");
					XmlNode publicstoreNode = reqDoc.SelectSingleNode("request/data/publicStore");
					u.AddNode(publicstoreNode, "megabytes", publicstoreMegabytes);
				}
				if (description.Length > 0) 
					u.AddNode(dataNode, "description", description);
				if (sEnableEventSink == sNotEventSink)
				{
					u.AddNode(dataNode, "createSMTPDomain");
				}

				// The string must have a top-level properties element. If it does not,
				// SelectSingleNode returns null and nothing can be imported.
				if (propertiesXmlStr.Length > 0)
				{	
					// Create properties node
					newDoc.Load(new StringReader(propertiesXmlStr));
					XmlNode newXmlNode = newDoc.SelectSingleNode("properties");
					
					// Import node
					XmlNode importPropertiesNode = reqDoc.ImportNode(newXmlNode, true);
					
					// Add node to document
					dataNode.AppendChild(importPropertiesNode);
				}
				
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);

				// The root must be availablePlans. It is appended after preferredDomainController,
				// so it follows that element in data.
				if (availablePlansXmlString.Length > 0)
				{	
					// Create properties node
					availablePlansDoc.Load(new StringReader(availablePlansXmlString));
					XmlNode availablePlansXmlNode = availablePlansDoc.SelectSingleNode("availablePlans");
					
					// Import node
					XmlNode availablePlansNode = reqDoc.ImportNode(availablePlansXmlNode, true);
					
					// Add node to document
					dataNode.AppendChild(availablePlansNode);
				}
				
				u.AddBasicAuth(reqDoc);
				return u.SubmitRequest(reqDoc);			}		
			finally
			{
				// Clean up
				u=null;
				reqDoc=null;
				dataNode=null;
				newDoc=null;
				availablePlansDoc=null;
			}
		}

		/// <summary>
		/// Only container, userPrincipalName and preferredDomainController are always sent. Unlike
		/// CreateConsumerUser, sAMAccountName is optional here.
		/// </summary>
		[WebMethod(Description="Creates a business user. Returns the MPS response string.")]
		public string CreateBusinessUser (	string container, 
			string userPrincipalName,
			string samAccountName,
			string displayName,
			string givenName,
			string middleName,
			string sn,
			string initials,
			string description,
			string planName,
			string newPassword,
			bool isAdmin,
			string alias,
			string propertiesXmlStr,
			string proxyAddressesXmlStr,
			string preferredDomainController)
		{
			Utilities u = new Utilities();
			
			// Create base request section
			XmlDocument reqDoc = u.BuildBaseRequest("Hosted Exchange", "CreateBusinessUser");
			XmlNode dataNode = reqDoc.SelectSingleNode("request/data");
			
			// Use temp DOM for 'create user'
			XmlDocument newDoc = new XmlDocument();
			newDoc.XmlResolver = null;
			XmlDocument proxyAddressesDoc = new XmlDocument();
			proxyAddressesDoc.XmlResolver = null;
			
			Hashtable hashTableNoLogAvailable = new Hashtable();

			try
			{
				// Add nodes
				u.AddNode(dataNode, "container", container);
				u.AddNode(dataNode, "userPrincipalName", userPrincipalName);
				if (samAccountName.Length > 0) u.AddNode(dataNode, "sAMAccountName", samAccountName);
				if (displayName.Length > 0) u.AddNode(dataNode, "displayName", displayName);
				if (givenName.Length > 0) u.AddNode(dataNode, "givenName", givenName);
				if (middleName.Length > 0) u.AddNode(dataNode, "middleName", middleName);
				if (sn.Length > 0) u.AddNode(dataNode, "sn", sn);
				if (initials.Length > 0) u.AddNode(dataNode, "initials", initials);
				if (description.Length > 0) u.AddNode(dataNode, "description", description);
				if (planName.Length > 0) u.AddNode(dataNode, "planName", planName);
				// Add isAdmin node
				int iTmpIsAdmin = 0;
				// The isAdmin element is added only when isAdmin is true, with the value "1".
				// False omits the element entirely, while MakeUserAdmin always sends "0" or "1".
				if (isAdmin)
				{
					iTmpIsAdmin = 1;
					u.AddNode(dataNode, "isAdmin", iTmpIsAdmin.ToString(CultureInfo.CurrentUICulture));
				}
				if (newPassword.Length > 0) 
				{
					// The do-not-log entry is attached only to the password element.
					hashTableNoLogAvailable.Add("do-not-log", "1");
					u.AddNode(dataNode, "newPassword", hashTableNoLogAvailable, newPassword); 
				}
				if (alias.Length > 0) u.AddNode(dataNode, "alias", alias);


				if (propertiesXmlStr.Length > 0)
				{	
					// Create properties node
					newDoc.Load(new StringReader(propertiesXmlStr));
					XmlNode newXmlNode = newDoc.SelectSingleNode("properties");
					
					// Import node
					XmlNode importPropertiesNode = reqDoc.ImportNode(newXmlNode, true);
					
					// Add node to document
					dataNode.AppendChild(importPropertiesNode);
				}

				// The root must be proxyAddresses. Its copy is imported into reqDoc before
				// appending, because nodes cannot move between documents directly.
				if (proxyAddressesXmlStr.Length > 0){
					proxyAddressesDoc.Load(new StringReader(proxyAddressesXmlStr));
					XmlNode importProxyAddressesNode = reqDoc.ImportNode( proxyAddressesDoc.SelectSingleNode("proxyAddresses"), true );
					dataNode.AppendChild(importProxyAddressesNode);
				}

				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);

				// Basic auth is added last, after every data element and imported fragment.
				u.AddBasicAuth(reqDoc);
				return u.SubmitRequest(reqDoc);
			}		
			finally
			{
				// Clean up
				u=null;
				reqDoc=null;
				dataNode=null;
				newDoc=null;
			}
		}

		[WebMethod(Description="Delete a business organization. Returns the MPS response string.")]
		public string DeleteBusinessOrganization (
			string ldapPath,
			string smtpDomain,
			string preferredDomainController)
		{
			// As in the other delete paths, a missing EnableEventSink key throws at .ToString().
			string sEnableEventSink = ConfigurationSettings.AppSettings["EnableEventSink"].ToString();
			string sNotEventSink = "0";

			Utilities u = new Utilities();
			// Create base request section
			XmlDocument reqDoc = u.BuildBaseRequest("Hosted Exchange", "DeleteBusinessOrganization");
			XmlNode dataNode = reqDoc.SelectSingleNode("request/data");

			try
			{
				// Add nodes
				u.AddNode(dataNode, "path",  ldapPath);
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
				// An empty smtpDomain skips the SMTPDomain element, but deleteSMTPDomain is still
				// added when the setting is "0".
				if (smtpDomain.Length > 0)
					u.AddNode(dataNode, "SMTPDomain", smtpDomain);
				if (sEnableEventSink == sNotEventSink)
				{
					u.AddNode(dataNode, "deleteSMTPDomain");
				}
				u.AddBasicAuth(reqDoc);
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
		/// Sends only path and preferredDomainController, without AddBasicAuth.
		/// </summary>
		[WebMethod(Description="Delete a business user. Returns the MPS response string.")]
		public string DeleteBusinessUser (
			string ldapPath,
			string preferredDomainController)
		{
			Utilities u = new Utilities();
			// Create base request section
			XmlDocument reqDoc = u.BuildBaseRequest("Hosted Exchange", "DeleteBusinessUser");
			XmlNode dataNode = reqDoc.SelectSingleNode("request/data");

			try
			{
				// Add nodes
				u.AddNode(dataNode, "path",  ldapPath);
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
		/// planName is always sent. userType is sent as customerTypeName only when non-empty.
		/// </summary>
		[WebMethod(Description="Change a consumer user plan. Returns the MPS response string.")]
		public string ChangeUserMailboxPlan (string ldapPath,
			string planName,
			string preferredDomainController,string userType)
		{
			Utilities u = new Utilities();
			// Create base request section
			XmlDocument reqDoc = u.BuildBaseRequest("Hosted Exchange", "ChangeUserMailboxPlan");
			XmlNode dataNode = reqDoc.SelectSingleNode("request/data");

			try
			{
				// Add nodes
				u.AddNode(dataNode, "path",  ldapPath);
				u.AddNode(dataNode, "planName", planName);
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
				if (userType.Length >0)
					u.AddNode(dataNode, "customerTypeName", userType);
				u.AddBasicAuth(reqDoc);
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

		[WebMethod(Description="This procedure changes a given user’s password. Returns the MPS response string.")]
		public string ChangeUserPassword (string ldapPath,
			string oldPassword,
			string newPassword,
			string preferredDomainController)
		{
			Utilities u = new Utilities();
			// Create base request section
			XmlDocument reqDoc = u.BuildBaseRequest("Hosted Exchange", "ChangeUserPassword");
			XmlNode dataNode = reqDoc.SelectSingleNode("request/data");
			
			Hashtable noLogTable = new Hashtable();

			try
			{
				// Add nodes
				u.AddNode(dataNode, "path",  ldapPath);
				// Both the old and the new password carry the do-not-log entry.
				noLogTable.Add("do-not-log", "1");
				u.AddNode(dataNode, "oldPassword", noLogTable, oldPassword); 
				// Hashtable.Add throws ArgumentException for a key that already exists. Clearing
				// first lets do-not-log be added again for the new password.
				noLogTable.Clear();
				noLogTable.Add("do-not-log", "1");
				u.AddNode(dataNode, "newPassword", noLogTable, newPassword); 
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);

				return u.SubmitRequest(reqDoc);
			}		
			finally
			{
				// Clean up
				u=null;
				reqDoc=null;
				dataNode=null;
				noLogTable=null;
			}
		}

		[WebMethod(Description="Add the user to the Admins group in the user’s organization. Returns the MPS response string.")]
		public string MakeUserAdmin (string ldapPath,
			bool isAdmin, 
			string preferredDomainController)
		{
			Utilities u = new Utilities();
			// Create base request section
			XmlDocument reqDoc = u.BuildBaseRequest("Hosted Exchange", "MakeUserAdmin");
			XmlNode dataNode = reqDoc.SelectSingleNode("request/data");

			try
			{
				u.AddNode(dataNode, "path",  ldapPath);
				// The isAdmin element is always sent, false as "0" and true as "1". Formatting 0
				// or 1 with CurrentUICulture gives plain digits.
				int iTmpIsAdmin = 0;
				if (isAdmin)
				{
					iTmpIsAdmin = 1;
				}
				u.AddNode(dataNode, "isAdmin", iTmpIsAdmin.ToString(CultureInfo.CurrentUICulture));
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
				return u.SubmitRequest(reqDoc);			}		
			finally
			{
				// Clean up
				u=null;
				reqDoc=null;
				dataNode=null;
			}
		}

		[WebMethod(Description="Modify customer AD user object. Returns the MPS response string.")]
		public string ModifyUser (string ldapPath, 
			string displayName,
			string givenName,  
			string middleName,
			string sn,
			string initials,                    
			string description,
			string propertiesXmlStr,
			string preferredDomainController)
		{
			Utilities u = new Utilities();
			
			// Create base request section
			XmlDocument reqDoc = u.BuildBaseRequest("Hosted Exchange", "ModifyUser");

			//Create temp DOM for Properties node
			XmlDocument newDoc = new XmlDocument();
			newDoc.XmlResolver = null;
			XmlNode dataNode = reqDoc.SelectSingleNode("request/data");
			
			Hashtable hashVar = new Hashtable();

			try
			{
				// Add nodes
				u.AddNode(dataNode, "path",  ldapPath);
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
			
				// All six name fields are passed to AddNode regardless of length, unlike the
				// create methods, which skip empty strings.
				u.AddNode(dataNode, "displayName", displayName);
				u.AddNode(dataNode, "givenName",   givenName); 
				u.AddNode(dataNode, "middleName",  middleName);
				u.AddNode(dataNode, "sn",   sn);
				u.AddNode(dataNode, "initials",    initials);
				u.AddNode(dataNode, "description",  description);
			
				// The root must be properties. It is imported into reqDoc before appending.
				if (propertiesXmlStr.Length > 0)
				{	
					// Create properties node
					newDoc.Load(new StringReader(propertiesXmlStr));
					XmlNode newXmlNode = newDoc.SelectSingleNode("properties");
					
					// Import node
					XmlNode importAccountNode = reqDoc.ImportNode(newXmlNode, true);
					
					// Add node to document
					dataNode.AppendChild(importAccountNode);
				}

				u.AddBasicAuth(reqDoc);
				return u.SubmitRequest(reqDoc);
			}		
			finally
			{
				// Clean up
				u=null;
				reqDoc=null;
				dataNode=null;
				hashVar=null;
			}
		}

		[WebMethod(Description="Set the password of a customer AD user object. Returns the MPS response string.")]
		public string SetUserPassword (string ldapPath,
			string newPassword, 
			string preferredDomainController)
		{
			Utilities u = new Utilities();
			// Create base request section
			XmlDocument reqDoc = u.BuildBaseRequest("Hosted Exchange", "SetUserPassword");
			XmlNode dataNode = reqDoc.SelectSingleNode("request/data");
			
			Hashtable noLogTable = new Hashtable();

			try
			{
				// Add nodes
				u.AddNode(dataNode, "path",  ldapPath);
				// Only the new password is sent, marked do-not-log, and then basic auth is added.
				noLogTable.Add("do-not-log", "1");
				u.AddNode(dataNode, "newPassword", noLogTable, newPassword); 
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
				u.AddBasicAuth(reqDoc);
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
		/// Has the same shape as EnableUser: path and preferredDomainController, then AddBasicAuth.
		/// Only the procedure name differs.
		/// </summary>
		[WebMethod(Description="Disable a user. Returns the MPS response string.")]
		public string DisableUser(string ldapPath,
			string preferredDomainController)
		{
			Utilities u = new Utilities();
			// Create base request section
			XmlDocument reqDoc = u.BuildBaseRequest("Hosted Exchange", "DisableUser");
			XmlNode dataNode = reqDoc.SelectSingleNode("request/data");
			
			try
			{
				// Add nodes
				u.AddNode(dataNode, "path",  ldapPath);
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
				u.AddBasicAuth(reqDoc);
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

		[WebMethod(Description="Enable user. Returns the MPS response string.")]
		public string EnableUser (string ldapPath,
			string preferredDomainController)
		{
			Utilities u = new Utilities();
			// Create base request section
			XmlDocument reqDoc = u.BuildBaseRequest("Hosted Exchange", "EnableUser");
			XmlNode dataNode = reqDoc.SelectSingleNode("request/data");
			

			try
			{
				// Add nodes
				u.AddNode(dataNode, "path",  ldapPath);
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
				u.AddBasicAuth(reqDoc);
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
		/// preferredDomainController is added before the optional description and properties, so it
		/// precedes them in data.
		/// </summary>
		[WebMethod(Description="Creates a reseller organization. Returns the MPS response string.")]
		public string CreateResellerOrganization (string container, 
			string name,
			string description,
			string propertiesXmlStr,
			string preferredDomainController)
		{
			Utilities u = new Utilities();
			// Create base request section
			XmlDocument reqDoc = u.BuildBaseRequest("Hosted Exchange", "CreateResellerOrganization");		
			XmlDocument newDoc = new XmlDocument();
			newDoc.XmlResolver = null;
			XmlNode dataNode = reqDoc.SelectSingleNode("request/data");

			try
			{
				// Add nodes
				u.AddNode(dataNode, "container",  container);
				u.AddNode(dataNode, "name",  name);
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
				if (description.Length > 0) 
					u.AddNode(dataNode, "description", description);
				if (propertiesXmlStr.Length > 0)
				{	
					// Create properties node
					newDoc.Load(new StringReader(propertiesXmlStr));
					XmlNode newXmlNode = newDoc.SelectSingleNode("properties");
					
					// Import node
					XmlNode importPropertiesNode = reqDoc.ImportNode(newXmlNode, true);
					
					// Add node to document
					dataNode.AppendChild(importPropertiesNode);
				}

				u.AddBasicAuth(reqDoc);
				return u.SubmitRequest(reqDoc);
			}		
			finally
			{
				// Clean up
				u=null;
				reqDoc=null;
				dataNode=null;
				newDoc=null;
			}
		}

		/// <summary>
		/// This is a read request and is submitted without AddBasicAuth.
		/// </summary>
		[WebMethod(Description="Gets an organization's domains. Returns the MPS response string.")]
		public string GetOrganizationDomains(	string path,
			string preferredDomainController)
		{
			Utilities u = new Utilities();
			// Create base request section
			XmlDocument reqDoc = u.BuildBaseRequest("Hosted Exchange", "GetOrganizationDomains");
			XmlNode dataNode = reqDoc.SelectSingleNode("request/data");

			try
			{
				// Add nodes
				u.AddNode(dataNode, "path",  path);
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
	
		[WebMethod(Description="This procedure is a pass-thru for the Preferred DC Active Directory Provider call. Returns the MPS response string.")]
		public string GetProperties (string path,
			string preferredDomainController,
			string  propertiesXmlStr)
		{
			// Nothing changes runLocal, so AddBasicAuth always runs for GetProperties.
			bool runLocal = true;			

			Utilities u = new Utilities();
			// Create base request section
			XmlDocument reqDoc = u.BuildBaseRequest("Hosted Exchange", "GetProperties");

			//Create temp DOM for Properties node
			XmlDocument newDoc = new XmlDocument();
			newDoc.XmlResolver = null;
			XmlNode dataNode = reqDoc.SelectSingleNode("request/data");
			
			try
			{
				// Add nodes
				u.AddNode(dataNode, "path",  path);
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
				
				if (propertiesXmlStr.Length > 0)
				{	
					// Create properties node
					newDoc.Load(new StringReader(propertiesXmlStr));
					// Unlike the other methods, the fragment's root must be propertyList rather
					// than properties.
					XmlNode newXmlNode = newDoc.SelectSingleNode("propertyList");
					
					// Import node
					XmlNode importAccountNode = reqDoc.ImportNode(newXmlNode, true);
					
					// Add node to document
					dataNode.AppendChild(importAccountNode);
				}

				if (runLocal)
				{
					u.AddBasicAuth(reqDoc);
				}

				return u.SubmitRequest(reqDoc);
			}		
			finally
			{
				// Clean up
				u=null;
				reqDoc=null;
				dataNode=null;
				newDoc=null;
			}
		}



		/// <summary>
		/// This method is empty, so components stays null.
		/// </summary>
		private void InitializeComponent()
		{
		}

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
	}
}
