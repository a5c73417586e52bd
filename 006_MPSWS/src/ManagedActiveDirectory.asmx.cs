using System.ComponentModel;
using System.Web;
using System.Web.Services;
using System.Xml;

namespace MPSWS
{
	/// <summary>
	/// Managed Active Directory web service
	/// </summary>
	[WebService(Namespace="http://provisioning.example/webservices", Name="ManagedActiveDirectory", Description="Web service exposing methods of MPS Managed Active Directory namespace")]
	public class ManagedActiveDirectory : System.Web.Services.WebService
	{
		#region Webservice test client code to ignore - do NOT delete.
		/// <summary>
		/// This container is only disposed if the designer assigns it; nothing in this class ever
		/// sets it.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// The constructor only calls the designer initialization, which does nothing here; web
		/// service instances hold no other state.
		/// </summary>
		public ManagedActiveDirectory()
		{
			//CODEGEN: This call is required by the ASP.NET Web Services Designer
			InitializeComponent();
		}
		#endregion

		#region Web Service Methods

		/// <summary>
		/// Changes a users password
		/// </summary>
		/// <param name="user"></param>
		/// <param name="oldPassword"></param>
		/// <param name="newPassword"></param>
		/// <param name="preferredDomainController"></param>
		/// <param name="sendCredentials"></param>
		/// <param name="errorReturn"></param>
		/// <returns></returns>
		[WebMethod(Description="Changes a users password")]
		public bool ChangeUserPassword(string user, string oldPassword , string newPassword, string preferredDomainController, bool sendCredentials, out string errorReturn)
		{
			// A new Utilities instance is created per call, so no request state is shared between
			// web method invocations.
			Utilities u = new Utilities();

			// Build the request xml
			XmlDocument reqXml = u.BuildBaseRequest ("Managed Active Directory", "ChangeUserPassword");
			// BuildBaseRequest is expected to produce a document with a request/data element;
			// every field for this call is added under it.
			XmlNode dataNode = reqXml.SelectSingleNode("request/data");

			// The old and new passwords are placed in the request as plain element text, next to
			// the user identifier.
			u.AddNode(dataNode, "user", user);
			u.AddNode(dataNode, "oldPassword", oldPassword);
			u.AddNode(dataNode, "newPassword", newPassword);
			// preferredDomainController must not be null, since its Length is read. An empty
			// string means no preferred domain controller element is added to the request.
			if (preferredDomainController.Length > 0)
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
			
			// Add basic auth if any of those bastards are selected
			if (sendCredentials)
				u.AddBasicAuth(reqXml);

			// The result is true only when the engine reports success; errorReturn carries the
			// engine's error text otherwise.
			return u.SubmitRequest(reqXml, out errorReturn);
		}

		/// <summary>
		/// Creates a contact in Active Directory and sets initial properties
		/// </summary>
		/// <param name="container"></param>
		/// <param name="name"></param>
		/// <param name="propertyXml"></param>
		/// <param name="preferredDomainController"></param>
		/// <param name="sendCredentials"></param>
		/// <param name="errorReturn"></param>
		/// <returns></returns>
		[WebMethod(Description="Creates a contact in Active Directory and sets initial properties")]
		public string CreateContact(string container, string name, XmlDocument propertyXml, string preferredDomainController, bool sendCredentials, out string errorReturn)
		{
			Utilities u = new Utilities();
			// respXml is passed by ref to SubmitRequest, which fills it with the engine's response
			// document.
			XmlDocument respXml = new XmlDocument();

			// Build the request xml
			XmlDocument reqXml = u.BuildBaseRequest ("Managed Active Directory", "CreateContact");
			XmlNode dataNode = reqXml.SelectSingleNode("request/data");

			u.AddNode(dataNode, "container", container);
			u.AddNode(dataNode, "name", name);


			// check for empty propertyXml
			if (propertyXml != null)
			{
				// Need to append a copy of the contact xml so that it is part of this document
				XmlNode contactCopy = propertyXml.SelectSingleNode("properties");
				// ImportNode is required because the "properties" node belongs to the caller's
				// document; appending it directly to reqXml would throw, since XmlNode.AppendChild
				// only accepts nodes owned by the same document.
				contactCopy = reqXml.ImportNode(contactCopy, true);
				dataNode.AppendChild(contactCopy);
			}

			// The preferred domain controller element is added after the properties copy, so it is
			// always the last child of data when present.
			if (preferredDomainController.Length > 0)
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
			
			// Add basic auth if any of those bastards are selected
			if (sendCredentials)
				u.AddBasicAuth(reqXml);

			// On success the created contact's path comes from a "path" element directly under
			// response/data. On failure an empty string is returned and the caller must read
			// errorReturn instead.
			if (u.SubmitRequest(reqXml, ref respXml, out errorReturn))
				return respXml.SelectSingleNode("response/data/path").InnerText.ToString(System.Globalization.CultureInfo.CurrentUICulture);
			else
				return "";
		}

		/// <summary>
		/// Creates a group in Active Directory and sets the description
		/// </summary>
		/// <param name="container"></param>
		/// <param name="name"></param>
		/// <param name="groupType"></param>
		/// <param name="policyName"></param>
		/// <param name="description"></param>
		/// <param name="preferredDomainController"></param>
		/// <param name="sendCredentials"></param>
		/// <param name="errorReturn"></param>
		/// <returns></returns>
		[WebMethod(Description="Creates a group in Active Directory and sets the description")]
		public string CreateGroup(string container, string name, string groupType, string policyName, string description, string preferredDomainController, bool sendCredentials, out string errorReturn)
		{
			Utilities u = new Utilities();
			XmlDocument respXml = new XmlDocument();
			
			// Build the request xml
			XmlDocument reqXml = u.BuildBaseRequest ("Managed Active Directory", "CreateGroup");
			XmlNode dataNode = reqXml.SelectSingleNode("request/data");
			// CreateGroup sends all five fields unconditionally, empty values included.
			u.AddNode(dataNode, "container", container);
			u.AddNode(dataNode, "name", name);
			u.AddNode(dataNode, "groupType", groupType);
			u.AddNode(dataNode, "policyName", policyName);
			u.AddNode(dataNode, "description", description);
			
			if (preferredDomainController.Length > 0)
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
			
			// Add basic auth if any of those bastards are selected
			if (sendCredentials)
				u.AddBasicAuth(reqXml);
			
			// Unlike the contact and move/rename calls, the created group's path is read from a
			// "path" attribute on a "group" element, not from a "path" element, so each create
			// call must keep its own XPath.
			if (u.SubmitRequest(reqXml, ref respXml, out errorReturn))
				return respXml.SelectSingleNode("response/data/group/@path").InnerText.ToString(System.Globalization.CultureInfo.CurrentUICulture);
			else
				return "";
		}

		/// <summary>
		/// Creates an organization in Active Directory and sets initial properties
		/// </summary>
		/// <param name="container"></param>
		/// <param name="name"></param>
		/// <param name="policyName"></param>
		/// <param name="description"></param>
		/// <param name="propertyXml"></param>
		/// <param name="preferredDomainController"></param>
		/// <param name="sendCredentials"></param>
		/// <param name="errorReturn"></param>
		/// <returns></returns>
		[WebMethod(Description="Creates an organization in Active Directory and sets initial properties")]
		public string CreateOrganization(string container, string name, string policyName, string description, XmlDocument propertyXml, string preferredDomainController, bool sendCredentials, out string errorReturn)
		{
			// The same build, optional properties, optional domain controller, then optional
			// credentials sequence is followed by every method in this class.
			Utilities u = new Utilities(); 
			XmlDocument respXml = new XmlDocument();

			// Build the request xml
			XmlDocument reqXml = u.BuildBaseRequest ("Managed Active Directory", "CreateOrganization");
			// The organization's container and name are sent first, followed by policyName and
			// description, which are always sent even when empty.
			XmlNode dataNode = reqXml.SelectSingleNode("request/data");

			u.AddNode(dataNode, "container", container);
			u.AddNode(dataNode, "name", name);
			u.AddNode(dataNode, "policyName", policyName);
			u.AddNode(dataNode, "description", description);

			// check for empty propertyXml
			if (propertyXml != null)
			{
				// Need to append a copy of the org xml so that it is part of this document
				XmlNode orgCopy = propertyXml.SelectSingleNode("properties");
				// The organization properties are imported as a deep copy so the whole subtree
				// becomes part of the request document before it is appended.
				orgCopy = reqXml.ImportNode(orgCopy, true);
				dataNode.AppendChild(orgCopy);
			}

			if (preferredDomainController.Length > 0)
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
			
			// Add basic auth if any of those bastards are selected
			if (sendCredentials)
				u.AddBasicAuth(reqXml);

			// The created organization's path is read from the "path" attribute of "org", matching
			// the group and user creation responses rather than the contact one.
			if (u.SubmitRequest(reqXml, ref respXml, out errorReturn))
				return respXml.SelectSingleNode("response/data/org/@path").InnerText.ToString(System.Globalization.CultureInfo.CurrentUICulture);
			else
				return "";
		}

		/// <summary>
		/// Creates a user in Active Directory and sets the initial properties
		/// </summary>
		/// <param name="container"></param>
		/// <param name="userPrincipalName"></param>
		/// <param name="samAccountName"></param>
		/// <param name="displayName"></param>
		/// <param name="givenName"></param>
		/// <param name="middleName"></param>
		/// <param name="sn"></param>
		/// <param name="initials"></param>
		/// <param name="description"></param>
		/// <param name="propertyXml"></param>
		/// <param name="preferredDomainController"></param>
		/// <param name="sendCredentials"></param>
		/// <param name="errorReturn"></param>
		/// <returns></returns>
		[WebMethod(Description="Creates a user in Active Directory and sets the initial properties")]
		public string Createuser(string container, string userPrincipalName, string samAccountName, string displayName, string givenName, string middleName, string sn, string initials, string description, XmlDocument propertyXml, string preferredDomainController, bool sendCredentials, out string errorReturn)
		{
			Utilities u = new Utilities();
			XmlDocument respXml = new XmlDocument();
			
			// Build the request xml
			XmlDocument reqXml = u.BuildBaseRequest ("Managed Active Directory", "CreateUser");
			XmlNode dataNode = reqXml.SelectSingleNode("request/data");

			// Unlike ModifyUser, CreateUser always sends every named field, even when its value is
			// empty.
			u.AddNode(dataNode, "container", container);
			u.AddNode(dataNode, "userPrincipalName", userPrincipalName);
			// The element is named "sAMAccountName" with that casing, which differs from the
			// parameter name.
			u.AddNode(dataNode, "sAMAccountName", samAccountName);
			u.AddNode(dataNode, "displayName", displayName);
			u.AddNode(dataNode, "givenName", givenName);
			u.AddNode(dataNode, "middleName", middleName);
			u.AddNode(dataNode, "sn", sn);
			u.AddNode(dataNode, "initials", initials);
			u.AddNode(dataNode, "description", description);
			
			// check for empty propertyXml
			if (propertyXml != null)
			{
				// Need to append a copy of the user xml so that it is part of this document
				XmlNode userCopy = propertyXml.SelectSingleNode("properties");
				// A deep import copies all child property elements of the user's "properties" node
				// into the request document.
				userCopy = reqXml.ImportNode(userCopy, true);
				dataNode.AppendChild(userCopy);
			}

			if (preferredDomainController.Length > 0)
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
			
			// Add basic auth if any of those bastards are selected
			if (sendCredentials)
				u.AddBasicAuth(reqXml);

			// The new user's path is read from the "path" attribute of "user"; an empty string is
			// returned when the engine reports failure, and errorReturn then holds the reason.
			if (u.SubmitRequest(reqXml, ref respXml, out errorReturn))
				return respXml.SelectSingleNode("response/data/user/@path").InnerText.ToString(System.Globalization.CultureInfo.CurrentUICulture);
			else
				return "";
		}

		/// <summary>
		/// Deletes a contact from Active Directory
		/// </summary>
		/// <param name="contact"></param>
		/// <param name="preferredDomainController"></param>
		/// <param name="sendCredentials"></param>
		/// <param name="errorReturn"></param>
		/// <returns></returns>
		[WebMethod(Description="Deletes a contact from Active Directory")]
		public bool DeleteContact(string contact , string preferredDomainController, bool sendCredentials, out string errorReturn)
		{
			Utilities u = new Utilities();

			// Build the request xml
			XmlDocument reqXml = u.BuildBaseRequest ("Managed Active Directory", "DeleteContact");
			XmlNode dataNode = reqXml.SelectSingleNode("request/data");
			// Delete calls return only success or failure; no response data is read.
			u.AddNode(dataNode, "contact", contact);
			if (preferredDomainController.Length > 0)
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
			
			// Add basic auth if any of those bastards are selected
			if (sendCredentials)
				u.AddBasicAuth(reqXml);

			// Credentials are added only after all data elements are in place, so the request
			// document is complete before authentication is attached.
			return u.SubmitRequest(reqXml, out errorReturn);
		}

		/// <summary>
		/// Deletes a group from Active Directory
		/// </summary>
		/// <param name="group"></param>
		/// <param name="preferredDomainController"></param>
		/// <param name="sendCredentials"></param>
		/// <param name="errorReturn"></param>
		/// <returns></returns>
		[WebMethod(Description="Deletes a group from Active Directory")]
		public bool DeleteGroup(string group , string preferredDomainController, bool sendCredentials, out string errorReturn)
		{
			Utilities u = new Utilities();
			
			// Build the request xml
			XmlDocument reqXml = u.BuildBaseRequest ("Managed Active Directory", "DeleteGroup");
			XmlNode dataNode = reqXml.SelectSingleNode("request/data");
			u.AddNode(dataNode, "group", group);
			if (preferredDomainController.Length > 0)
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
			
			// Add basic auth if any of those bastards are selected
			if (sendCredentials)
				u.AddBasicAuth(reqXml);
			
			return u.SubmitRequest(reqXml, out errorReturn);
		}
		/// <summary>
		/// Deletes an organization from Active Directory
		/// </summary>
		/// <param name="org"></param>
		/// <param name="preferredDomainController"></param>
		/// <param name="sendCredentials"></param>
		/// <param name="errorReturn"></param>
		/// <returns></returns>
		[WebMethod(Description="Deletes an organization from Active Directory")]
		public bool DeleteOrganization(string org , string preferredDomainController, bool sendCredentials, out string errorReturn)
		{
			Utilities u = new Utilities();
			
			// Build the request xml
			XmlDocument reqXml = u.BuildBaseRequest ("Managed Active Directory", "DeleteOrganization");
			XmlNode dataNode = reqXml.SelectSingleNode("request/data");
			u.AddNode(dataNode, "org", org);
			if (preferredDomainController.Length > 0)
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
			
			// Add basic auth if any of those bastards are selected
			if (sendCredentials)
				u.AddBasicAuth(reqXml);
			
			return u.SubmitRequest(reqXml, out errorReturn);
		}
		/// <summary>
		/// Deletes a user from Active Directory
		/// </summary>
		/// <param name="user"></param>
		/// <param name="preferredDomainController"></param>
		/// <param name="sendCredentials"></param>
		/// <param name="errorReturn"></param>
		/// <returns></returns>
		[WebMethod(Description="Deletes a user from Active Directory")]
		public bool DeleteUser(string user , string preferredDomainController, bool sendCredentials, out string errorReturn)
		{
			Utilities u = new Utilities();
			
			// Build the request xml
			XmlDocument reqXml = u.BuildBaseRequest ("Managed Active Directory", "DeleteUser");
			XmlNode dataNode = reqXml.SelectSingleNode("request/data");
			u.AddNode(dataNode, "user", user);
			if (preferredDomainController.Length > 0)
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
			
			// Add basic auth if any of those bastards are selected
			if (sendCredentials)
				u.AddBasicAuth(reqXml);
			
			return u.SubmitRequest(reqXml, out errorReturn);
		}
		
		/// <summary>
		/// Disables an Active Directory user account
		/// </summary>
		/// <param name="user"></param>
		/// <param name="preferredDomainController"></param>
		/// <param name="sendCredentials"></param>
		/// <param name="errorReturn"></param>
		/// <returns></returns>
		[WebMethod(Description="Disables an Active Directory user account")]
		public bool DisableUser(string user, string preferredDomainController , bool sendCredentials, out string errorReturn)
		{
			Utilities u = new Utilities();
			
			// Build the request xml
			XmlDocument reqXml = u.BuildBaseRequest ("Managed Active Directory", "DisableUser");
			// Disable and enable send only the user identifier and the optional domain controller.
			XmlNode dataNode = reqXml.SelectSingleNode("request/data");
			u.AddNode(dataNode, "user", user);
			if (preferredDomainController.Length > 0)
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
			
			// Add basic auth if any of those bastards are selected
			if (sendCredentials)
				u.AddBasicAuth(reqXml);
			
			return u.SubmitRequest(reqXml, out errorReturn);
		}

		/// <summary>
		/// Enables an Active Directory user account
		/// </summary>
		/// <param name="user"></param>
		/// <param name="preferredDomainController"></param>
		/// <param name="sendCredentials"></param>
		/// <param name="errorReturn"></param>
		/// <returns></returns>
		[WebMethod(Description="Enables an Active Directory user account")]
		public bool EnableUser(string user, string preferredDomainController , bool sendCredentials, out string errorReturn)
		{
			Utilities u = new Utilities();
			
			// Build the request xml
			XmlDocument reqXml = u.BuildBaseRequest ("Managed Active Directory", "EnableUser");
			XmlNode dataNode = reqXml.SelectSingleNode("request/data");
			u.AddNode(dataNode, "user", user);
			if (preferredDomainController.Length > 0)
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
			
			// Add basic auth if any of those bastards are selected
			if (sendCredentials)
				u.AddBasicAuth(reqXml);
			
			return u.SubmitRequest(reqXml, out errorReturn);
		}

		/// <summary>
		/// Returns the foreign owning OU for the current object
		/// </summary>
		/// <param name="path"></param>
		/// <param name="preferredDomainController"></param>
		/// <param name="sendCredentials"></param>
		/// <param name="errorReturn"></param>
		/// <returns></returns>
		[WebMethod(Description="Returns the foreign owning OU for the current object")]
		public string GetForeignOwnerOrg(string path, string preferredDomainController , bool sendCredentials, out string errorReturn)
		{
			Utilities u = new Utilities();
			XmlDocument respXml = new XmlDocument();
			
			// Build the request xml
			XmlDocument reqXml = u.BuildBaseRequest ("Managed Active Directory", "GetForeignOwnerOrg");
			XmlNode dataNode = reqXml.SelectSingleNode("request/data");
			u.AddNode(dataNode, "path", path);
			if (preferredDomainController.Length > 0)
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
			
			// Add basic auth if any of those bastards are selected
			if (sendCredentials)
				u.AddBasicAuth(reqXml);
			
			// The owning organization is read from response/data/owner when the call succeeds;
			// otherwise an empty string is returned.
			if (u.SubmitRequest(reqXml, ref respXml, out errorReturn))
				return respXml.SelectSingleNode("response/data/owner").InnerText.ToString(System.Globalization.CultureInfo.CurrentUICulture);
			else
				return "";
		}

		/// <summary>
		/// Returns the LDAP path to the root OU for the current OU
		/// </summary>
		/// <param name="path"></param>
		/// <param name="preferredDomainController"></param>
		/// <param name="sendCredentials"></param>
		/// <param name="errorReturn"></param>
		/// <returns></returns>
		[WebMethod(Description="Returns the LDAP path to the root OU for the current OU")]
		public string GetThisOrganizationRoot(string path, string preferredDomainController , bool sendCredentials, out string errorReturn)
		{
			Utilities u = new Utilities();
			XmlDocument respXml = new XmlDocument();
			
			// Build the request xml
			XmlDocument reqXml = u.BuildBaseRequest ("Managed Active Directory", "GetThisOrganizationRoot");
			XmlNode dataNode = reqXml.SelectSingleNode("request/data");
			u.AddNode(dataNode, "path", path);
			if (preferredDomainController.Length > 0)
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
			
			// Add basic auth if any of those bastards are selected
			if (sendCredentials)
				u.AddBasicAuth(reqXml);
			
			// The root organization path is read from response/data/root; failure gives an empty
			// string.
			if (u.SubmitRequest(reqXml, ref respXml, out errorReturn))
				return respXml.SelectSingleNode("response/data/root").InnerText.ToString(System.Globalization.CultureInfo.CurrentUICulture);
			else
				return "";
		}

		/// <summary>
		/// Returns the LDAP path to the users container
		/// </summary>
		/// <param name="preferredDomainController"></param>
		/// <param name="sendCredentials"></param>
		/// <param name="errorReturn"></param>
		/// <returns></returns>
		[WebMethod(Description="Returns the LDAP path to the users container")]
		public string GetUsersContainer(string preferredDomainController , bool sendCredentials, out string errorReturn)
		{
			Utilities u = new Utilities();
			XmlDocument respXml = new XmlDocument();
			
			// Build the request xml
			XmlDocument reqXml = u.BuildBaseRequest ("Managed Active Directory", "GetUsersContainer");
			// GetUsersContainer sends no data fields of its own, so the data element may be empty
			// when no domain controller is given.
			XmlNode dataNode = reqXml.SelectSingleNode("request/data");
			if (preferredDomainController.Length > 0)
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
			
			// Add basic auth if any of those bastards are selected
			if (sendCredentials)
				u.AddBasicAuth(reqXml);
			
			// The users container path is read from the "path" element under response/data.
			if (u.SubmitRequest(reqXml, ref respXml, out errorReturn))
				return respXml.SelectSingleNode("response/data/path").InnerText.ToString(System.Globalization.CultureInfo.CurrentUICulture);
			else
				return "";
		}

		/// <summary>
		/// Adds a new member to a group
		/// </summary>
		/// <param name="group"></param>
		/// <param name="newMember"></param>
		/// <param name="preferredDomainController"></param>
		/// <param name="sendCredentials"></param>
		/// <param name="errorReturn"></param>
		/// <returns></returns>
		[WebMethod(Description="Adds a new member to a group")]
		public bool GroupAdd(string group , string newMember, string preferredDomainController, bool sendCredentials, out string errorReturn)
		{
			Utilities u = new Utilities();
			
			// Build the request xml
			XmlDocument reqXml = u.BuildBaseRequest ("Managed Active Directory", "GroupAdd");
			XmlNode dataNode = reqXml.SelectSingleNode("request/data");
			// The group is sent before the new member; GroupRemove uses "member" rather than
			// "newMember" as the element name.
			u.AddNode(dataNode, "group", group);
			u.AddNode(dataNode, "newMember", newMember);
			if (preferredDomainController.Length > 0)
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
			
			// Add basic auth if any of those bastards are selected
			if (sendCredentials)
				u.AddBasicAuth(reqXml);
			
			return u.SubmitRequest(reqXml, out errorReturn);
		}

		/// <summary>
		/// Removes a member from a group
		/// </summary>
		/// <param name="group"></param>
		/// <param name="member"></param>
		/// <param name="preferredDomainController"></param>
		/// <param name="sendCredentials"></param>
		/// <param name="errorReturn"></param>
		/// <returns></returns>
		[WebMethod(Description="Removes a member from a group")]
		public bool GroupRemove(string group , string member, string preferredDomainController, bool sendCredentials, out string errorReturn)
		{
			Utilities u = new Utilities();
			
			// Build the request xml
			XmlDocument reqXml = u.BuildBaseRequest ("Managed Active Directory", "GroupRemove");
			XmlNode dataNode = reqXml.SelectSingleNode("request/data");
			u.AddNode(dataNode, "group", group);
			u.AddNode(dataNode, "member", member);
			if (preferredDomainController.Length > 0)
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
			
			// Add basic auth if any of those bastards are selected
			if (sendCredentials)
				u.AddBasicAuth(reqXml);
			
			return u.SubmitRequest(reqXml, out errorReturn);
		}

		/// <summary>
		/// Changes the properties of an Active Directory contact
		/// </summary>
		/// <param name="contact"></param>
		/// <param name="propertyXml"></param>
		/// <param name="preferredDomainController"></param>
		/// <param name="sendCredentials"></param>
		/// <param name="errorReturn"></param>
		/// <returns></returns>
		[WebMethod(Description="Changes the properties of an Active Directory contact")]
		public bool ModifyContact(string contact, XmlDocument propertyXml, string preferredDomainController , bool sendCredentials, out string errorReturn)
		{
			Utilities u = new Utilities();
			
			// Build the request xml
			XmlDocument reqXml = u.BuildBaseRequest ("Managed Active Directory", "ModifyContact");
			XmlNode dataNode = reqXml.SelectSingleNode("request/data");
			u.AddNode(dataNode, "contact", contact);

			// check for empty propertyXml
			if (propertyXml != null)
			{
				// Need to append a copy of the contact xml so that it is part of this document
				XmlNode contactCopy = propertyXml.SelectSingleNode("properties");
				// The contact properties are imported into reqXml because a node from another
				// XmlDocument cannot be appended as it is.
				contactCopy = reqXml.ImportNode(contactCopy, true);
				dataNode.AppendChild(contactCopy);
			}

			if (preferredDomainController.Length > 0)
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
			
			// Add basic auth if any of those bastards are selected
			if (sendCredentials)
				u.AddBasicAuth(reqXml);
			
			return u.SubmitRequest(reqXml, out errorReturn);
		}

		/// <summary>
		/// Changes the properties of an Active Directory group
		/// </summary>
		/// <param name="group"></param>
		/// <param name="groupType"></param>
		/// <param name="description"></param>
		/// <param name="propertyXml"></param>
		/// <param name="preferredDomainController"></param>
		/// <param name="sendCredentials"></param>
		/// <param name="errorReturn"></param>
		/// <returns></returns>
		[WebMethod(Description="Changes the properties of an Active Directory group")]
		public bool ModifyGroup(string group, string groupType, string description, XmlDocument propertyXml, string preferredDomainController , bool sendCredentials, out string errorReturn)
		{
			Utilities u = new Utilities();
			
			// Build the request xml
			XmlDocument reqXml = u.BuildBaseRequest ("Managed Active Directory", "ModifyGroup");
			XmlNode dataNode = reqXml.SelectSingleNode("request/data");
			u.AddNode(dataNode, "group", group);
			// groupType and description are only sent when non-empty, while the group identifier
			// is always sent.
			if (groupType.Length > 0 )
				u.AddNode(dataNode, "groupType", groupType);
			if (description.Length > 0 )
				u.AddNode(dataNode, "description", description);

			// check for empty propertyXml
			if (propertyXml != null)
			{
				// Need to append a copy of the group xml so that it is part of this document
				XmlNode groupCopy = propertyXml.SelectSingleNode("properties");
				// The group properties are imported as a deep copy, after groupType and
				// description, so they follow the fixed fields in the data node.
				groupCopy = reqXml.ImportNode(groupCopy, true);
				dataNode.AppendChild(groupCopy);
			}

			if (preferredDomainController.Length > 0)
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
			
			// Add basic auth if any of those bastards are selected
			if (sendCredentials)
				u.AddBasicAuth(reqXml);
			
			return u.SubmitRequest(reqXml, out errorReturn);
		}

		/// <summary>
		/// Changes the properties of an Active Directory Organization
		/// </summary>
		/// <param name="org"></param>
		/// <param name="propertyXml"></param>
		/// <param name="preferredDomainController"></param>
		/// <param name="sendCredentials"></param>
		/// <param name="errorReturn"></param>
		/// <returns></returns>
		[WebMethod(Description="Changes the properties of an Active Directory Organization")]
		public bool ModifyOrganization(string org, XmlDocument propertyXml, string preferredDomainController , bool sendCredentials, out string errorReturn)
		{
			Utilities u = new Utilities();
			
			// Build the request xml
			XmlDocument reqXml = u.BuildBaseRequest ("Managed Active Directory", "ModifyOrganization");
			XmlNode dataNode = reqXml.SelectSingleNode("request/data");
			u.AddNode(dataNode, "org", org);

			// check for empty propertyXml
			if (propertyXml != null)
			{
				// Need to append a copy of the org xml so that it is part of this document
				XmlNode orgCopy = propertyXml.SelectSingleNode("properties");
				// The organization properties are deep-copied into the request document before
				// being appended under data.
				orgCopy = reqXml.ImportNode(orgCopy, true);
				dataNode.AppendChild(orgCopy);
			}

			if (preferredDomainController.Length > 0)
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
			
			// Add basic auth if any of those bastards are selected
			if (sendCredentials)
				u.AddBasicAuth(reqXml);
			
			return u.SubmitRequest(reqXml, out errorReturn);
		}

		/// <summary>
		/// Changes the properties of an Active Directory user
		/// </summary>
		/// <param name="user"></param>
		/// <param name="userPrincipalName"></param>
		/// <param name="samAccountName"></param>
		/// <param name="displayName"></param>
		/// <param name="givenName"></param>
		/// <param name="middleName"></param>
		/// <param name="sn"></param>
		/// <param name="initials"></param>
		/// <param name="description"></param>
		/// <param name="propertyXml"></param>
		/// <param name="preferredDomainController"></param>
		/// <param name="sendCredentials"></param>
		/// <param name="errorReturn"></param>
		/// <returns></returns>
		[WebMethod(Description="Changes the properties of an Active Directory user")]
		public bool ModifyUser(string user, string userPrincipalName, string samAccountName, string displayName, string givenName, string middleName, string sn, string initials, string description, XmlDocument propertyXml, string preferredDomainController, bool sendCredentials, out string errorReturn)
		{
			Utilities u = new Utilities();
			
			// Build the request xml
			XmlDocument reqXml = u.BuildBaseRequest ("Managed Active Directory", "ModifyUser");
			XmlNode dataNode = reqXml.SelectSingleNode("request/data");
			u.AddNode(dataNode, "user", user);
			// Only non-empty values are added, so an empty string leaves the element out of the
			// ModifyUser request entirely. Each of these parameters must be non-null, because
			// Length is read from it.
			if (userPrincipalName.Length > 0)
				u.AddNode(dataNode, "userPrincipalName", userPrincipalName);
			if (samAccountName.Length > 0)
				u.AddNode(dataNode, "sAMAccountName", samAccountName);
			if (displayName.Length > 0)
				u.AddNode(dataNode, "displayName", displayName);
			if (givenName.Length > 0)
				u.AddNode(dataNode, "givenName", givenName);
			if (middleName.Length > 0)
				u.AddNode(dataNode, "middleName", middleName);
			if (sn.Length > 0)
				u.AddNode(dataNode, "sn", sn);
			if (initials.Length > 0)
				u.AddNode(dataNode, "initials", initials);
			if (description.Length > 0)
				u.AddNode(dataNode, "description", description);

			// check for empty propertyXml
			if (propertyXml != null)
			{
				// Need to append a copy of the user xml so that it is part of this document
				XmlNode userCopy = propertyXml.SelectSingleNode("properties");
				// The user's properties are imported after all the named fields, so they come
				// after them in the request.
				userCopy = reqXml.ImportNode(userCopy, true);
				dataNode.AppendChild(userCopy);
			}

			if (preferredDomainController.Length > 0)
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
			
			// Add basic auth if any of those bastards are selected
			if (sendCredentials)
				u.AddBasicAuth(reqXml);
			
			return u.SubmitRequest(reqXml, out errorReturn);
		}

		/// <summary>
		/// Moves an Active Directory object from one location to another
		/// </summary>
		/// <param name="itemToMove"></param>
		/// <param name="destinationContainer"></param>
		/// <param name="preferredDomainController"></param>
		/// <param name="sendCredentials"></param>
		/// <param name="errorReturn"></param>
		/// <returns></returns>
		[WebMethod(Description="Moves an Active Directory object from one location to another")]
		public string MoveObject(string itemToMove, string destinationContainer , string preferredDomainController , bool sendCredentials, out string errorReturn)
		{
			Utilities u = new Utilities();
			XmlDocument respXml = new XmlDocument();
			
			// Build the request xml
			XmlDocument reqXml = u.BuildBaseRequest ("Managed Active Directory", "MoveObject");
			XmlNode dataNode = reqXml.SelectSingleNode("request/data");
			// The item to move is sent in an element named "object", not "itemToMove".
			u.AddNode(dataNode, "object", itemToMove);
			u.AddNode(dataNode, "destinationContainer", destinationContainer);
			if (preferredDomainController.Length > 0)
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
			
			// Add basic auth if any of those bastards are selected
			if (sendCredentials)
				u.AddBasicAuth(reqXml);
			
			// On success the returned value is the object's path as reported by the engine after
			// the move.
			if (u.SubmitRequest(reqXml, ref respXml, out errorReturn))
				return respXml.SelectSingleNode("response/data/path").InnerText.ToString(System.Globalization.CultureInfo.CurrentUICulture);
			else
				return "";
		}

		/// <summary>
		/// Renames an Active Directory contact 
		/// </summary>
		/// <param name="contact"></param>
		/// <param name="newName"></param>
		/// <param name="preferredDomainController"></param>
		/// <param name="sendCredentials"></param>
		/// <param name="errorReturn"></param>
		/// <returns></returns>
		[WebMethod(Description="Renames an Active Directory contact")]
		public string RenameContact(string contact, string newName , string preferredDomainController , bool sendCredentials, out string errorReturn)
		{
			Utilities u = new Utilities();
			XmlDocument respXml = new XmlDocument();

			// Build the request xml
			XmlDocument reqXml = u.BuildBaseRequest ("Managed Active Directory", "RenameContact");
			XmlNode dataNode = reqXml.SelectSingleNode("request/data");
			u.AddNode(dataNode, "contact", contact);
			u.AddNode(dataNode, "newName", newName);
			if (preferredDomainController.Length > 0)
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
			
			// Add basic auth if any of those bastards are selected
			if (sendCredentials)
				u.AddBasicAuth(reqXml);
			
			// Rename calls return the path reported by the engine after the rename, read from
			// response/data/path.
			if (u.SubmitRequest(reqXml, ref respXml, out errorReturn))
				return respXml.SelectSingleNode("response/data/path").InnerText.ToString(System.Globalization.CultureInfo.CurrentUICulture);
			else
				return "";
		}

		/// <summary>
		/// Renames an Active Directory group 
		/// </summary>
		/// <param name="group"></param>
		/// <param name="newName"></param>
		/// <param name="preferredDomainController"></param>
		/// <param name="sendCredentials"></param>
		/// <param name="errorReturn"></param>
		/// <returns></returns>
		[WebMethod(Description="Renames an Active Directory group")]
		public string RenameGroup(string group, string newName , string preferredDomainController , bool sendCredentials, out string errorReturn)
		{
			Utilities u = new Utilities();
			XmlDocument respXml = new XmlDocument();
			
			// Build the request xml
			XmlDocument reqXml = u.BuildBaseRequest ("Managed Active Directory", "RenameGroup");
			XmlNode dataNode = reqXml.SelectSingleNode("request/data");
			u.AddNode(dataNode, "group", group);
			u.AddNode(dataNode, "newName", newName);
			if (preferredDomainController.Length > 0)
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
			
			// Add basic auth if any of those bastards are selected
			if (sendCredentials)
				u.AddBasicAuth(reqXml);
			
			if (u.SubmitRequest(reqXml, ref respXml, out errorReturn))
				return respXml.SelectSingleNode("response/data/path").InnerText.ToString(System.Globalization.CultureInfo.CurrentUICulture);
			else
				return "";
		}

		/// <summary>
		/// Renames an Active Directory organization
		/// </summary>
		/// <param name="org"></param>
		/// <param name="newName"></param>
		/// <param name="preferredDomainController"></param>
		/// <param name="sendCredentials"></param>
		/// <param name="errorReturn"></param>
		/// <returns></returns>
		[WebMethod(Description="Renames an Active Directory organization")]
		public string RenameOrganization(string org, string newName , string preferredDomainController , bool sendCredentials, out string errorReturn)
		{
			Utilities u = new Utilities();
			XmlDocument respXml = new XmlDocument();
			
			// Build the request xml
			XmlDocument reqXml = u.BuildBaseRequest ("Managed Active Directory", "RenameOrganization");
			XmlNode dataNode = reqXml.SelectSingleNode("request/data");
			u.AddNode(dataNode, "org", org);
			u.AddNode(dataNode, "newName", newName);
			if (preferredDomainController.Length > 0)
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
			
			// Add basic auth if any of those bastards are selected
			if (sendCredentials)
				u.AddBasicAuth(reqXml);
			
			if (u.SubmitRequest(reqXml, ref respXml, out errorReturn))
				return respXml.SelectSingleNode("response/data/path").InnerText.ToString(System.Globalization.CultureInfo.CurrentUICulture);
			else
				return "";
		}

		/// <summary>
		/// Renames an Active Directory user 
		/// </summary>
		/// <param name="user"></param>
		/// <param name="newName"></param>
		/// <param name="preferredDomainController"></param>
		/// <param name="sendCredentials"></param>
		/// <param name="errorReturn"></param>
		/// <returns></returns>
		[WebMethod(Description="Renames an Active Directory user")]
		public string RenameUser(string user, string newName , string preferredDomainController , bool sendCredentials, out string errorReturn)
		{
			Utilities u = new Utilities();
			XmlDocument respXml = new XmlDocument();
			
			// Build the request xml
			XmlDocument reqXml = u.BuildBaseRequest ("Managed Active Directory", "RenameUser");
			XmlNode dataNode = reqXml.SelectSingleNode("request/data");
			u.AddNode(dataNode, "user", user);
			u.AddNode(dataNode, "newName", newName);
			if (preferredDomainController.Length > 0)
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);
			
			// Add basic auth if any of those bastards are selected
			if (sendCredentials)
				u.AddBasicAuth(reqXml);
			
			if (u.SubmitRequest(reqXml, ref respXml, out errorReturn))
				return respXml.SelectSingleNode("response/data/path").InnerText.ToString(System.Globalization.CultureInfo.CurrentUICulture);
			else
				return "";
		}

		/// <summary>
		/// Sets the password for a user account
		/// </summary>
		/// <param name="user"></param>
		/// <param name="newPassword"></param>
		/// <param name="preferredDomainController"></param>
		/// <param name="sendCredentials"></param>
		/// <param name="errorReturn"></param>
		/// <returns></returns>
		[WebMethod(Description="Sets the password for a user account")]
		public bool SetUserPassword(string user, string newPassword , string preferredDomainController , bool sendCredentials, out string errorReturn)
		{
			Utilities u = new Utilities();

			// Build the request xml
			XmlDocument reqXml = u.BuildBaseRequest ("Managed Active Directory", "SetUserPassword");
			XmlNode dataNode = reqXml.SelectSingleNode("request/data");
			// SetUserPassword sends no old password, unlike ChangeUserPassword.
			u.AddNode(dataNode, "user", user);
			u.AddNode(dataNode, "newPassword", newPassword);
			if (preferredDomainController.Length > 0)
				u.AddNode(dataNode, "preferredDomainController", preferredDomainController);

			// Add basic auth if any of those bastards are selected
			if (sendCredentials)
				u.AddBasicAuth(reqXml);

			// Only the engine's success flag is returned; errorReturn holds its error text on
			// failure.
			return u.SubmitRequest(reqXml, out errorReturn);
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components is checked for null because it is only set when designer components
			// exist.
			if( disposing && components != null)
				components.Dispose();
			// The base class is always disposed, whether or not components were present.
			base.Dispose(disposing);
		}
		#endregion
	}
}
