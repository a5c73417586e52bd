/*
 * Wraps two Hosted Exchange procedures as SOAP methods. Each method builds a base request through
 * Utilities, fills request/data from its parameters and returns the string from SubmitRequest.
 * Neither method takes a sendCredentials flag, so AddBasicAuth is not called in these methods.
 */
using System.ComponentModel;
using System.Web;
using System.Web.Services;
using System.Xml;
namespace MPSWS
{
	[WebService(Namespace="http://provisioning.microsoft.com/webservices", 
		Name="Plans",
		Description="Web service exposing methods of MPS Exchange Hosting namespace")]
	public class Plans : System.Web.Services.WebService
	{
		public Plans()
		{
			//CODEGEN: This call is required by the ASP.NET Web Services Designer
			InitializeComponent();
		}

		#region Component Designer generated code
		
		//Required by the Web Services Designer 
		private IContainer components = null;
				
		private void InitializeComponent()
		{
		}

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
		/// The three filters are optional, and each is sent only when non-empty. When all three are
		/// empty, data holds only preferredDomainController.
		/// </summary>
		[WebMethod(Description="Gets list of plans. Returns the MPS response string.")]
		public string GetPlans(string statusTypeName, string categoryName, string planTypeName, 
			string preferredDomainController)
		{
			Utilities w = new Utilities();
			XmlDocument retReq = w.BuildBaseRequest("Hosted Exchange","GetPlans");
			XmlNode ndData = retReq.SelectSingleNode("request/data");
			try
			{
				if (statusTypeName.Length>0)
					w.AddNode(ndData,"statusTypeName",statusTypeName);
				if (categoryName.Length>0)
					w.AddNode(ndData,"categoryName",categoryName);
				if (planTypeName.Length>0)
					w.AddNode(ndData,"planTypeName",planTypeName);
				w.AddNode(ndData,"preferredDomainController",preferredDomainController);
				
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
		/// The web method is named GetAvailablePlans but calls the GetOrganizationAvailablePlans
		/// procedure. ldapPath is written to an element named path, not org.
		/// </summary>
		[WebMethod(Description="Gets list of available plans. Returns the MPS response string.")]
		public string GetAvailablePlans(string ldapPath, string preferredDomainController)
		{
			Utilities w = new Utilities();
			XmlDocument retReq = w.BuildBaseRequest("Hosted Exchange","GetOrganizationAvailablePlans");
			XmlNode ndData = retReq.SelectSingleNode("request/data");
			try
			{
				w.AddNode(ndData,"path",ldapPath);
				w.AddNode(ndData,"preferredDomainController",preferredDomainController);
			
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
