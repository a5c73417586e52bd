using System.ComponentModel;
using System.Web;
using System.Web.Services;
using System.Xml;

namespace MPSWS
{
	/// <summary>
	/// Provisioning interface to IISRM namespace using MPSO IIS Resource Manager API.
	/// </summary>
	[System.Web.Services.WebServiceAttribute(
		Namespace="http://provisioning.microsoft.com/webservices",
		Name="IISRM",
		Description="Web service exposing methods of MPS IIS Resource Manager namespace")]
	public class IISRM : System.Web.Services.WebService
	{
		public IISRM()
		{
			//CODEGEN: This call is required by the ASP.NET Web Services Designer
			InitializeComponent();
		}

		#region Component Designer generated code

		//Required by the Web Services Designer 
		private IContainer components = null;

		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
		}
				
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The empty InitializeComponent never assigns components, so this null check is what
			// keeps Dispose from throwing.
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);		
		}

		#endregion

		/// <summary>
		/// Adding Resources to Resource Manager by providing the owner and the servers.
		/// </summary>
		/// <remarks>This is methods works with IIS server on Windows 2000</remarks>
		/// <param name="owner">Visiting the owner</param>
		/// <param name="serverXml">Eg.
		/// <servers>
		/// <server name="User2"/>
		/// </servers></param>
		/// <param name="errorReturn">Error messages</param>
		/// <returns></returns>
		[WebMethod(Description="Add resources to resource manager")]
		public bool AddIISResources(string owner, XmlDocument serverXml,
			string preferredDomainController, bool sendCredentials,
			out string errorReturn)
		{
			// Each call builds its own Utilities and request document, so no state is shared
			// between web method calls.
			Utilities util = new Utilities();
			XmlDocument requestXml = util.BuildBaseRequest("IIS Resource Manager", "AddIISResources");
			// Parameters for the call go under request/data in the base request that
			// BuildBaseRequest returns.
			XmlNode dataNode = requestXml.SelectSingleNode("request/data");

			//Needs Owner and sets PERMISSIONS into database
			util.AddNode(dataNode, "owner", owner);
			// An empty string leaves the element out of the request. A null here throws, so
			// callers must pass an empty string rather than null.
			if (preferredDomainController.Length > 0)
				util.AddNode(dataNode, "preferredDomainController", preferredDomainController);

			//Servers
			XmlNode serverNode = serverXml.SelectSingleNode("servers");
			// The servers node belongs to the caller's document. It must be imported deeply, with
			// its server children, before it can be appended to requestXml, or AppendChild throws.
			// The caller's root element must be servers for the selection to find it.
			serverNode = requestXml.ImportNode(serverNode, true);
			dataNode.AppendChild(serverNode);

			// Unprivileged actions and userids are received from ASP page.
			// MPSWS doesn't authenticate/authorize access directly.
			if (sendCredentials)
				util.AddBasicAuth(requestXml);

			// This overload reports only success and the error text; no response body is read.
			return util.SubmitRequest(requestXml, out errorReturn);
		}

		/// <summary>
		/// A utility method to get all registered server names from Resource Manager.
		/// </summary>
		/// <param name="errorReturn"></param>
		/// <returns></returns>
		[WebMethod(Description = "Return all registered servers")]
		public XmlNode QueryAllServers(bool sendCredentials, out string errorReturn)
		{
			Utilities util = new Utilities();
			XmlDocument responseXml = new XmlDocument();
			errorReturn = "";

			// BuildBaseRequest() sets requestxml, while SubmitRequest() submits it to create, initialize
			// and call ResourceManager to access Resources. Both functions occur once, per request handled by pagelet.
			XmlDocument requestXml = util.BuildBaseRequest("IIS Resource Manager", "QueryAllServers");

			// Unprivileged actions and userids are received from ASP page.
			// MPSWS doesn't authenticate/authorize access directly.
			if (sendCredentials)
				util.AddBasicAuth(requestXml);

			// Null comes back both when the request fails and when it succeeds but the response
			// has no serverNames element.
			if (util.SubmitRequest(requestXml, ref responseXml, out errorReturn))
				return responseXml.SelectSingleNode("response/data/serverNames");
			else
				return null;
		}

		/// <summary>
		/// A utility method to get all sites from Resource Manager.
		/// </summary>
		/// <param name="errorReturn"></param>
		/// <returns></returns>
		[WebMethod(Description = "Returns all sites")]
		public XmlNode QueryAllWebSites(bool sendCredentials, out string errorReturn)
		{
			Utilities util = new Utilities();
			XmlDocument responseXml = new XmlDocument();
			errorReturn = "";

			XmlDocument requestXml = util.BuildBaseRequest("IIS Resource Manager", "QueryAllWebSites");

			// Unprivileged actions and userids are received from ASP page.
			// MPSWS doesn't authenticate/authorize access directly.
			if (sendCredentials)
				util.AddBasicAuth(requestXml);

			// As with the server query, a successful response without IISPaths also yields null.
			if (util.SubmitRequest(requestXml, ref responseXml, out errorReturn))
				return responseXml.SelectSingleNode("response/data/IISPaths");
			else
				return null;
		}

		/// <summary>
		/// Gets all resources already exist for an site in Resource Manager
		/// </summary>
		/// <remarks>Used to work with IIS on Windows 2000 and MPSO Managed Hosting application</remarks>
		/// <param name="iispath">Eg, /LM/W3SVC/317605521</param>
		/// <param name="errorReturn">Error messags</param>
		/// <returns></returns>
		[WebMethod(Description = "Returns all resources consumed by a specified site")]
		public XmlNode QueryResourcesByWebSite(string iisPath, bool sendCredentials, out string errorReturn)
		{
			Utilities util = new Utilities();
			XmlDocument responseXml = new XmlDocument();
			errorReturn = "";

			XmlDocument requestXml = util.BuildBaseRequest("IIS Resource Manager", "QueryResourcesByWebSite");
			XmlNode dataNode = requestXml.SelectSingleNode("request/data");
			// The path is sent as given, for example /LM/W3SVC/317605521, and no format check is
			// made here.
			util.AddNode(dataNode, "IISPath", iisPath);

			// Unprivileged actions and userids are received from ASP page.
			// MPSWS doesn't authenticate/authorize access directly.
			if (sendCredentials)
				util.AddBasicAuth(requestXml);

			if (util.SubmitRequest(requestXml, ref responseXml, out errorReturn))
				return responseXml.SelectSingleNode("response/data/webSite");
			else
				return null;
		}

		/// <summary>
		/// Gets all resources from any given server
		/// </summary>
		[WebMethod(Description = "Returns all resources on a given server")]
		public XmlNode QueryResourcesByServer(string serverName, bool sendCredentials, out string errorReturn)
		{
			Utilities util = new Utilities();
			XmlDocument responseXml = new XmlDocument();
			errorReturn = "";

			XmlDocument requestXml = util.BuildBaseRequest("IIS Resource Manager", "QueryResourcesByServer");
			XmlNode dataNode = requestXml.SelectSingleNode("request/data");
			util.AddNode(dataNode, "serverName", serverName);

			// Unprivileged actions and userids are received from ASP page.
			// MPSWS doesn't authenticate/authorize access directly.
			if (sendCredentials)
				util.AddBasicAuth(requestXml);

			// Null also results when the response carries no server element.
			if (util.SubmitRequest(requestXml, ref responseXml, out errorReturn))
				return responseXml.SelectSingleNode("response/data/server");
			else
				return null;
		}

		/// <summary>
		/// Gets all IISPaths/site for an owner
		/// </summary>
		/// <param name="owner"></param>
		/// <returns>IISPaths</returns>
		[WebMethod(Description = "Returns all sites belonging to a specified owner")]
		public XmlNode QuerySitesByOwner(string owner,
			string preferredDomainController, bool sendCredentials, out string errorReturn)
		{
			Utilities util = new Utilities();
			XmlDocument responseXml = new XmlDocument();
			errorReturn = "";

			XmlDocument requestXml = util.BuildBaseRequest("IIS Resource Manager", "QuerySitesByOwner");
			XmlNode dataNode = requestXml.SelectSingleNode("request/data");
			util.AddNode(dataNode, "owner", owner);
			// As with AddIISResources, the element is sent only when non-empty, and null is not
			// accepted.
			if (preferredDomainController.Length > 0)
				util.AddNode(dataNode, "preferredDomainController", preferredDomainController);

			// Unprivileged actions and userids are received from ASP page.
			// MPSWS doesn't authenticate/authorize access directly.
			if (sendCredentials)
				util.AddBasicAuth(requestXml);

			if (util.SubmitRequest(requestXml, ref responseXml, out errorReturn))
				return responseXml.SelectSingleNode("response/data/IISPaths");
			else
				return null;
		}

		/// <summary>
		/// Gets the owner of a site
		/// </summary>
		/// <param name="iispath">/LM/W3SVC/986005266</param>
		/// <returns>Owner's name</returns>
		[WebMethod(Description = "Returns the owner of a given site")]
		public XmlNode QuerySiteOwner(string iisPath,
			string preferredDomainController, bool sendCredentials, out string errorReturn)
		{
			Utilities util = new Utilities();
			XmlDocument responseXml = new XmlDocument();
			errorReturn = "";

			XmlDocument requestXml = util.BuildBaseRequest("IIS Resource Manager", "QuerySiteOwner");
			XmlNode dataNode = requestXml.SelectSingleNode("request/data");
			util.AddNode(dataNode, "IISPath", iisPath);
			if (preferredDomainController.Length > 0)
				util.AddNode(dataNode, "preferredDomainController", preferredDomainController);

			// Unprivileged actions and userids are received from ASP page.
			// MPSWS doesn't authenticate/authorize access directly.
			if (sendCredentials)
				util.AddBasicAuth(requestXml);

			// Unlike the other queries, this returns the whole data element rather than one named
			// child, so the caller picks the owner out of it.
			if (util.SubmitRequest(requestXml, ref responseXml, out errorReturn))
				return responseXml.SelectSingleNode("response/data");
			else
				return null;
		}

		/// <summary>
		/// Removes resources from resource manager. Typically for deleting IIS resources.
		/// </summary>
		/// <param name="serverXml">Eg.
		/// <servers>
		/// <server name="User2"/>
		/// </servers></param>
		/// <param name="errorReturn">Error message</param>
		/// <returns></returns>
		[WebMethod(Description = "Removes resources from resource manager")]
		public bool RemoveIISResources(XmlDocument serverXml,
			string preferredDomainController, bool sendCredentials, out string errorReturn)
		{
			Utilities util = new Utilities();
			XmlDocument requestXml = util.BuildBaseRequest("IIS Resource Manager", "RemoveIISResources");
			XmlNode dataNode = requestXml.SelectSingleNode("request/data");

			// No owner is sent for removal: only the optional domain controller and the servers
			// list.
			if (preferredDomainController.Length > 0)
				util.AddNode(dataNode, "preferredDomainController", preferredDomainController);

			//Servers
			XmlNode serverNode = serverXml.SelectSingleNode("servers");
			// Same import rule as in AddIISResources: the node must be copied into requestXml
			// before it is appended.
			serverNode = requestXml.ImportNode(serverNode, true);
			dataNode.AppendChild(serverNode);

			// Unprivileged actions and userids are received from ASP page.
			// MPSWS doesn't authenticate/authorize access directly.
			if (sendCredentials)
				util.AddBasicAuth(requestXml);

			return util.SubmitRequest(requestXml, out errorReturn);
		}
	}
}
