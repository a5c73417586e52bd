/*
 * Exposes one generic SOAP method that wraps caller-supplied XML in a base request for any
 * namespace and procedure. The request can carry basic authentication if the caller asks, and the
 * Utilities helper submits it. The caller gets the response document back, or null with the error
 * text in the out parameter.
 */
using System.ComponentModel;
using System.Web;
using System.Web.Services;
using System.Xml;
namespace MPSWS
{
	[WebService(Namespace="http://provisioning.microsoft.com/webservices", 
		Name="MPSGeneral",
		Description="Web service exposing general methods for the Microsoft Provisioning System")]
	public class MPSGeneral : System.Web.Services.WebService
	{
		public MPSGeneral()
		{
			//CODEGEN: This call is required by the ASP.NET Web Services Designer
			InitializeComponent();
		}

		#region Component Designer generated code
		
		//Required by the Web Services Designer 
		private IContainer components = null;
				
		/// <summary>
		/// InitializeComponent is empty, so components stays null and Dispose only runs the base
		/// disposal.
		/// </summary>
		private void InitializeComponent()
		{
		}
		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);		
		}
		
		#endregion
		
		[WebMethod(Description="Submits a request to MPS and provides the response")]
		public XmlDocument SubmitMpsRequest(string namespaceToCall, string procedureToCall,
			XmlDocument dataXmlBlob, bool sendCredentials, out string errorReturn)
		{
			Utilities w = new Utilities();
			XmlDocument retDoc = new XmlDocument();
			XmlDocument retReq = w.BuildBaseRequest(namespaceToCall,procedureToCall);
			XmlNode ndData = retReq.SelectSingleNode("request/data");
			XmlNode importNode;
			// Only the children of the blob's top-level data element are copied. A blob whose root
			// is not data gives a null from SelectSingleNode. Each child must go through
			// ImportNode because a node owned by dataXmlBlob cannot be appended to retReq
			// directly.
			foreach( XmlNode n in dataXmlBlob.SelectSingleNode("data").ChildNodes)
			{
				importNode = retReq.ImportNode(n,true); 
				ndData.AppendChild(importNode);
			}
			if (sendCredentials == true) 
				w.AddBasicAuth(retReq);
			
			// SubmitRequest fills retDoc through the ref argument and sets errorReturn. The
			// boolean result alone decides whether that document or null is returned.
			bool returned = w.SubmitRequest(retReq,ref retDoc,out errorReturn);

			if (returned == true)
			{
				return(retDoc);
			}
			else
			{
				return(null);
			}
		}
	}
}
