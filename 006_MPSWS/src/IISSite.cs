using System.ComponentModel;
using System.Web;
using System.Web.Services;
using System.Xml;

namespace MPSWS {
	/// <summary>
	/// Implements the IIS Site domain Provisioning Interface.
	/// </summary>
	[System.Web.Services.WebServiceAttribute( 
		Namespace="http://provisioning.microsoft.com/webservices", 
		Name="IIsSite", 
		Description="Implements the methods of the IIS Site namespace")]
	public class IISSite : System.Web.Services.WebService
	{
		public IISSite() {
			//CODEGEN: This call is required by the ASP.NET Web Services Designer
			InitializeComponent();
		}

		#region Component Designer generated code
		//Required by the Web Services Designer 
		private IContainer components = null;

		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent() {
		}
				
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )		{
			if(disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);		
		}
		#endregion

		#region Webmethods

		/// <summary>
		/// This method creates a site locally.
		/// </summary>
		/// <remarks></remarks>
		/// <param name="logDirXml">((string)( <logDir value="18008"/> </logDir>)</param>
		/// <param name="keyAndPropertiesXml">(string) &lt;key> &lt;computerName value="ManagedhostApp"/> &lt;instanceID value="-1"/> &lt;path value="/"/> &lt;siteType value="MPS"/> &lt;/key> &lt;properties>&lt;property name="AutoStart" value="True" operation=""/> &lt;/properties></param>
		/// <returns></returns>
		[WebMethod(Description="Creates a web site and file directories")]
		public XmlDocument CreateSite(string contentDirXml, string logDirXml, string keyAndPropertiesXml,
			string preferredDomainController, bool sendCredentials, out string errorReturn) {

			Utilities util = new Utilities();
			// set up an empty XmlDocument to receive the response
			XmlDocument responseXml = new XmlDocument();
			// Build an XmlDocument containing the nodes required by the
			// official request format specification
			XmlDocument requestXml = util.BuildBaseRequest("IIS Site", "CreateSite");
			XmlNode dataNode = requestXml.SelectSingleNode("request/data");
			XmlDocument tmpXml = new XmlDocument();
			// Caller-supplied fragments are parsed with no resolver, so external DTDs or entities
			// they reference are not fetched.
			tmpXml.XmlResolver = null;

			// LoadXml needs a single root element. Wrapping in import lets a fragment with several
			// top-level elements, such as key followed by properties, parse as one document.
			tmpXml.LoadXml("<import>" + contentDirXml  + "</import>");
			// The fragment must carry a top-level contentDir element, or the selection returns
			// null.
			XmlNode newNode = requestXml.ImportNode(tmpXml.SelectSingleNode("/import/contentDir"), true);
			dataNode.AppendChild(newNode);

			// tmpXml is reused. LoadXml discards the previous fragment, but the nodes already
			// appended are imported copies owned by requestXml and are unaffected.
			tmpXml.LoadXml("<import>" + logDirXml  + "</import>");
			newNode = requestXml.ImportNode(tmpXml.SelectSingleNode("/import/logDir"), true);
			dataNode.AppendChild(newNode);

			// One fragment supplies both key and properties, and both are read from this single
			// load.
			tmpXml.LoadXml("<import>" + keyAndPropertiesXml  + "</import>");
			newNode = requestXml.ImportNode(tmpXml.SelectSingleNode("/import/key"), true);
			dataNode.AppendChild(newNode);
			newNode = requestXml.ImportNode(tmpXml.SelectSingleNode("/import/properties"), true);
			dataNode.AppendChild(newNode);

			// Empty omits the element, while null throws.
			if (preferredDomainController.Length > 0)
				util.AddNode(dataNode, "preferredDomainController", preferredDomainController);

			// Unprivileged actions and userids are received from ASP page.
			// MPSWS doesn't authenticate/authorize access directly.
			if (sendCredentials)
				util.AddBasicAuth(requestXml);

			// submit the request
			if (util.SubmitRequest(requestXml, ref responseXml, out errorReturn))
				// indicate success
				return responseXml;
			else
				// indicate failure
				return null;
		} //End CreateSite

		/// <summary>
		/// This method deletes a site locally.
		/// </summary>
		/// <param name="contentDirXml">Empty block if not contentDir param N/A</param>
		/// <param name="keyXml">&lt;key> &lt;computerName value="ManagedhostApp"/> &lt;instanceID value="-1"/> &lt;path value="/"/> &lt;siteType value="MPS"/> &lt;/key></param>
		/// <returns></returns>
		[WebMethod(Description="Deletes a web site and file directories")]
		public XmlDocument DeleteSite(string contentDirXml, string keyXml,
			string preferredDomainController, bool sendCredentials, out string errorReturn) {

			Utilities util = new Utilities();

			// set up an empty XmlDocument to receive the response
			XmlDocument responseXml = new XmlDocument();
			// Build an XmlDocument containing the nodes required by the
			// official request format specification
			XmlDocument requestXml = util.BuildBaseRequest("IIS Site", "DeleteSite");
			XmlNode dataNode = requestXml.SelectSingleNode("request/data");
			XmlDocument tmpXml = new XmlDocument();
			tmpXml.XmlResolver = null;

			// An empty contentDirXml leaves contentDir out of the request. The key below is always
			// required to identify the site.
			if (contentDirXml.Length > 0) {
				tmpXml.LoadXml("<import>" + contentDirXml  + "</import>");
				XmlNode newNode = requestXml.ImportNode(tmpXml.SelectSingleNode("/import/contentDir"), true);
				dataNode.AppendChild(newNode);
			}
			tmpXml.LoadXml("<import>" + keyXml  + "</import>");
			XmlNode keyNode = requestXml.ImportNode(tmpXml.SelectSingleNode("/import/key"), true);
			dataNode.AppendChild(keyNode);

			if (preferredDomainController.Length > 0)
				util.AddNode(dataNode, "preferredDomainController", preferredDomainController);

			// Unprivileged actions and userids are received from ASP page.
			// MPSWS doesn't authenticate/authorize access directly.
			if (sendCredentials)
				util.AddBasicAuth(requestXml);

			// submit the request
			if (util.SubmitRequest(requestXml, ref responseXml, out errorReturn))
				// indicate success
				return responseXml;
			else
				// indicate failure
				return null;
		} //End DeleteSite

		#endregion

	}
}
