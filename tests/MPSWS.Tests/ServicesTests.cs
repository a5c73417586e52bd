/*
 * Tests the web services layer by copying the site's web files and freshly built assemblies to a
 * temporary directory, serving that copy with the repository's start script, and calling each
 * service by HTTP form post or SOAP. The tests do not check a real engine. They read the last line
 * of App_Data/engine-requests.log, which holds the request the service built, and check its
 * namespace, procedure, data element names and order, and credentials. Answer places a canned
 * engine response for one namespace and procedure for the span of a using block. Without one, a
 * service is expected to return the request data wrapped in a response, as the Plans test shows.
 * All tests share one site and one log.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Web.Services;
using System.Xml;
using Xunit;

namespace MPSWS.Tests
{
	/// <summary>A copy of 006_MPSWS/web with this build's bin/, served by 006_MPSWS/start.sh on 127.0.0.1:8061.</summary>
	public sealed class Site : IDisposable
	{
		/// <summary>
		/// The port in this URL must match the port passed to start.sh in the constructor and in
		/// Dispose.
		/// </summary>
		public const string Url = "http://127.0.0.1:8061/";
		public readonly string Root;
		readonly string script;

		public Site()
		{
			// The loop walks up from the test output directory until it finds one that contains
			// 006_MPSWS; TrimEnd keeps a trailing slash from making GetDirectoryName return the
			// same directory.
			string bin = AppDomain.CurrentDomain.BaseDirectory, repo = bin;
			while (!Directory.Exists(Path.Combine(repo, "006_MPSWS")))
				repo = Path.GetDirectoryName(repo.TrimEnd('/'));
			script = Path.Combine(repo, "006_MPSWS", "start.sh");
			Root = Path.Combine(Path.GetTempPath(), "mpsws-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(Root, "bin"));
			// Only the top-level files of web are copied; App_Data and its responses directory are
			// created later, when a test needs them.
			foreach (string f in Directory.GetFiles(Path.Combine(repo, "006_MPSWS", "web")))
				File.Copy(f, Path.Combine(Root, Path.GetFileName(f)));
			// Only these two assemblies go into bin, so the site runs the code of this build.
			foreach (string dll in new[] { "MPSWS.dll", "ProvisioningEngine.dll" })
				File.Copy(Path.Combine(bin, dll), Path.Combine(Root, "bin", dll));
			// A server still on the port from an earlier run is stopped first, so the new copy is
			// the one that answers.
			Run("stop 8061");
			Run("8061 \"" + Root + "\"");
			// The Plans WSDL is polled once a second, and the error is rethrown on the 61st
			// failure, so startup waits for about a minute at most.
			for (int i = 0; ; i++)
				try { new WebClient().DownloadString(Url + "Plans.asmx?wsdl"); break; }
				catch (WebException) { if (i == 60) throw; System.Threading.Thread.Sleep(1000); }
		}

		void Run(string args)
		{
			// The script path is quoted so spaces in it work, the arguments are appended as given,
			// and Run waits for the script to exit.
			using (Process p = Process.Start(new ProcessStartInfo("bash", "\"" + script + "\" " + args) { UseShellExecute = false }))
				p.WaitForExit();
		}

		public void Dispose()
		{
			// The server is stopped before its root directory is deleted.
			Run("stop 8061");
			Directory.Delete(Root, true);
		}
	}

	public class ServicesTests : IClassFixture<Site>
	{
		/// <summary>
		/// This Basic authorization header is sent by the calls that should forward caller
		/// credentials; the tests compare the forwarded user and password with it.
		/// </summary>
		const string Auth = "Basic YWRtaW46czNjcjpldA=="; // admin:s3cr:et
		readonly Site site;

		public ServicesTests(Site site) { this.site = site; }

		string Log { get { return Path.Combine(site.Root, "App_Data", "engine-requests.log"); } }

		/// <summary>
		/// Returns 0 before the log exists; a refused call is shown by this count staying the same.
		/// </summary>
		int Logged() { return File.Exists(Log) ? File.ReadAllLines(Log).Length : 0; }

		/// <summary>
		/// Each request occupies one line of the log, so the last line is the most recent request.
		/// </summary>
		XmlDocument LastRequest()
		{
			XmlDocument d = new XmlDocument();
			d.LoadXml(File.ReadAllLines(Log).Last());
			return d;
		}

		/// <summary>
		/// Joins the child element names in document order, e.g.
		/// &lt;data&gt;&lt;a/&gt;&lt;b/&gt;&lt;/data&gt; gives "a,b"; the assertions depend on that
		/// order.
		/// </summary>
		static string Names(XmlNode n)
		{
			return string.Join(",", n.ChildNodes.Cast<XmlNode>().Select(c => c.Name));
		}

		/// <summary>Puts an engine answer for namespace/procedure in place for the duration of a call.</summary>
		IDisposable Answer(string ns, string procedure, string xml)
		{
			// The response file sits at App_Data/responses/<namespace>/<procedure>.xml, and the
			// namespace may contain spaces, e.g. "Hosted Exchange".
			string dir = Path.Combine(site.Root, "App_Data", "responses", ns), file = Path.Combine(dir, procedure + ".xml");
			Directory.CreateDirectory(dir);
			File.WriteAllText(file, xml);
			// Disposing the Deleter removes the file, so the canned answer only affects calls made
			// inside the using block.
			return new Deleter(file);
		}

		sealed class Deleter : IDisposable
		{
			readonly string file;
			public Deleter(string file) { this.file = file; }
			public void Dispose() { File.Delete(file); }
		}

		/// <summary>HTTP POST form call of a string method; gives the returned string.</summary>
		static string Post(string asmx, string method, string fields, string auth = null)
		{
			WebClient c = new WebClient();
			c.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
			if (auth != null)
				c.Headers[HttpRequestHeader.Authorization] = auth;
			string body = string.Join("&", fields.Split('|').Select(f => f.Substring(0, f.IndexOf('=') + 1) + Uri.EscapeDataString(f.Substring(f.IndexOf('=') + 1))));
			XmlDocument d = new XmlDocument();
			// The form post answers with one XML string element, and InnerText unescapes it back
			// into the string the method returned.
			d.LoadXml(c.UploadString(Site.Url + asmx + "/" + method, body));
			return d.DocumentElement.InnerText;
		}

		/// <summary>SOAP call; gives the method's response element.</summary>
		static XmlElement Soap<T>(string asmx, string method, string args, string auth = null)
		{
			// The service class's WebService attribute supplies the namespace for SOAPAction and
			// for the method element.
			string ns = typeof(T).GetCustomAttribute<WebServiceAttribute>().Namespace;
			WebClient c = new WebClient();
			c.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
			c.Headers["SOAPAction"] = "\"" + ns + "/" + method + "\"";
			if (auth != null)
				c.Headers[HttpRequestHeader.Authorization] = auth;
			// Arguments are inserted as raw markup, so elements given in args become elements of
			// the call; IISSite escapes its fragments itself so they go as strings.
			string envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><"
				+ method + " xmlns=\"" + ns + "\">" + args + "</" + method + "></soap:Body></soap:Envelope>";
			XmlDocument d = new XmlDocument();
			d.LoadXml(c.UploadString(Site.Url + asmx, envelope));
			// The response element is found by local name whatever namespace prefix the server
			// uses.
			return (XmlElement)d.SelectSingleNode("//*[local-name()='" + method + "Response']");
		}

		static string Out(XmlElement response, string name)
		{
			// InnerXml keeps any markup inside the output element; null means the element was
			// absent.
			XmlNode n = response.SelectSingleNode("*[local-name()='" + name + "']");
			return n == null ? null : n.InnerXml;
		}

		[Fact]
		public void EveryServiceServesItsWsdl()
		{
			// Each pair is an asmx file name and its service class; SharePoint.asmx is served by
			// ManagedSharePoint.
			var services = new[] { Tuple.Create("CreateConsumer", typeof(CreateConsumer)), Tuple.Create("HostedExchange", typeof(HostedExchange)),
				Tuple.Create("Plans", typeof(Plans)), Tuple.Create("ManagedActiveDirectory", typeof(ManagedActiveDirectory)),
				Tuple.Create("ManagedWebHosting", typeof(ManagedWebHosting)), Tuple.Create("SharePoint", typeof(ManagedSharePoint)),
				Tuple.Create("WindowsBasedHosting", typeof(WindowsBasedHosting)), Tuple.Create("MPSGeneral", typeof(MPSGeneral)),
				Tuple.Create("IISRM", typeof(IISRM)), Tuple.Create("IISSite", typeof(IISSite)) };
			foreach (var s in services)
			{
				XmlDocument wsdl = new XmlDocument();
				wsdl.LoadXml(new WebClient().DownloadString(Site.Url + s.Item1 + ".asmx?wsdl"));
				WebServiceAttribute a = s.Item2.GetCustomAttribute<WebServiceAttribute>();
				// The WSDL's targetNamespace and service name must equal the class's WebService
				// attribute.
				Assert.Equal(a.Namespace, wsdl.DocumentElement.GetAttribute("targetNamespace"));
				Assert.Equal(a.Name, ((XmlElement)wsdl.SelectSingleNode("//*[local-name()='service']")).GetAttribute("name"));
			}
		}

		[Fact]
		public void Plans_SendsOnlyGivenFiltersAndReturnsTheEngineAnswer()
		{
			// Empty form fields are left out of the data. Plans sends to the Hosted Exchange
			// namespace, and with no canned answer the result is the request data inside a
			// response.
			string result = Post("Plans.asmx", "GetPlans", "statusTypeName=|categoryName=gold|planTypeName=|preferredDomainController=dc1");
			XmlElement req = LastRequest().DocumentElement;
			Assert.Equal("Hosted Exchange", req.GetAttribute("namespace"));
			Assert.Equal("GetPlans", req.GetAttribute("procedure"));
			Assert.Equal("categoryName,preferredDomainController", Names(req["data"]));
			Assert.Equal("<response><data><categoryName>gold</categoryName><preferredDomainController>dc1</preferredDomainController></data></response>", result);

			string answer = "<response>\n  <data><plan name=\"a\"/></data>\n</response>";
			// GetAvailablePlans calls the engine's GetOrganizationAvailablePlans and returns its
			// answer unchanged, whitespace included, while ldapPath is sent as a path element.
			using (Answer("Hosted Exchange", "GetOrganizationAvailablePlans", answer))
				Assert.Equal(answer, Post("Plans.asmx", "GetAvailablePlans", "ldapPath=LDAP://OU=o|preferredDomainController=dc1"));
			Assert.Equal("path,preferredDomainController", Names(LastRequest().SelectSingleNode("request/data")));
		}

		[Fact]
		public void CreateConsumer_LeavesEmptyFieldsOutAndMarksThePassword()
		{
			// Empty fields are dropped, samAccountName is sent as sAMAccountName, and the proxy
			// addresses text becomes a proxyAddresses element placed after newPassword.
			Post("CreateConsumer.asmx", "CreateConsumerUser", "container=OU=c|userPrincipalName=a@b|proxyAddressesXmlStr=<proxyAddresses><p>smtp:a@b</p></proxyAddresses>"
				+ "|samAccountName=a|displayName=|givenName=Ann|alias=|sn=|planName=|newPassword=pw|propertiesXmlStr=|preferredDomainController=dc1");
			XmlNode data = LastRequest().SelectSingleNode("request/data");
			Assert.Equal("container,userPrincipalName,sAMAccountName,givenName,newPassword,proxyAddresses,preferredDomainController", Names(data));
			// The password goes in plain text but carries do-not-log="1".
			Assert.Equal("1", ((XmlElement)data["newPassword"]).GetAttribute("do-not-log"));
			Assert.Equal("pw", data["newPassword"].InnerText);
			Assert.Equal("smtp:a@b", data.SelectSingleNode("proxyAddresses/p").InnerText);
		}

		[Fact]
		public void HostedExchange_MarksPrimaryAddressAndPasswordsAndSendsCredentialsOnlyWhenGiven()
		{
			Post("HostedExchange.asmx", "CreateSMTPProxyAddress", "ldapPath=CN=u|preferredDomainController=dc1|proxyAddress=smtp:x@y|setPrimary=true");
			// setPrimary=true adds setPrimary="1" to the proxyAddress element, and false adds no
			// attribute at all.
			Assert.Equal("1", ((XmlElement)LastRequest().SelectSingleNode("request/data/proxyAddress")).GetAttribute("setPrimary"));
			Post("HostedExchange.asmx", "CreateSMTPProxyAddress", "ldapPath=CN=u|preferredDomainController=dc1|proxyAddress=smtp:x@y|setPrimary=false");
			Assert.False(((XmlElement)LastRequest().SelectSingleNode("request/data/proxyAddress")).HasAttributes);

			Post("HostedExchange.asmx", "ChangeUserPassword", "ldapPath=CN=u|oldPassword=o|newPassword=n|preferredDomainController=dc1");
			// Both the old and the new password carry the do-not-log mark.
			Assert.Equal(2, LastRequest().SelectNodes("request/data/*[@do-not-log='1']").Count);

			// CreateBusinessUser always asks for the caller's credentials
			string user = "container=OU=c|userPrincipalName=a@b|samAccountName=|displayName=|givenName=|middleName=|sn=|initials=|description="
				+ "|planName=|newPassword=|isAdmin=true|alias=|propertiesXmlStr=|proxyAddressesXmlStr=|preferredDomainController=dc1";
			Post("HostedExchange.asmx", "CreateBusinessUser", user);
			// Without an Authorization header no credentials element is sent; the user list shows
			// isAdmin kept because its value is not empty.
			Assert.Null(LastRequest().SelectSingleNode("request/credentials"));
			Post("HostedExchange.asmx", "CreateBusinessUser", user, Auth);
			XmlDocument req = LastRequest();
			Assert.Equal("container,userPrincipalName,isAdmin,preferredDomainController", Names(req.SelectSingleNode("request/data")));
			Assert.Equal("admin", req.SelectSingleNode("request/credentials/user").InnerText);
			// The expected password contains a colon, so the credentials must be split at their
			// first colon only, and the password element carries the do-not-log mark.
			Assert.Equal("s3cr:et", req.SelectSingleNode("request/credentials/password[@do-not-log='1']").InnerText);
		}

		[Fact]
		public void ManagedActiveDirectory_CreateuserGivesThePathAndFailuresGiveTheEngineError()
		{
			// propertyXml holds a properties element with xmlns="", so it is not placed in the
			// service namespace; it arrives as the last data element.
			string args = "<container>OU=c</container><userPrincipalName>a@b</userPrincipalName><samAccountName>a</samAccountName><displayName>A</displayName>"
				+ "<givenName>Ann</givenName><middleName></middleName><sn>B</sn><initials></initials><description>d</description>"
				+ "<propertyXml><properties xmlns=\"\"><mail>a@b</mail></properties></propertyXml><preferredDomainController></preferredDomainController><sendCredentials>false</sendCredentials>";
			XmlElement r;
			using (Answer("Managed Active Directory", "CreateUser", "<response><data><user path=\"LDAP://CN=Ann,OU=c\"/></data></response>"))
				r = Soap<ManagedActiveDirectory>("ManagedActiveDirectory.asmx", "Createuser", args, Auth);
			// The return value is the path attribute of the user element in the canned answer, and
			// errorReturn is empty.
			Assert.Equal("LDAP://CN=Ann,OU=c", Out(r, "CreateuserResult"));
			Assert.Equal("", Out(r, "errorReturn"));
			XmlDocument req = LastRequest();
			Assert.Equal("CreateUser", req.DocumentElement.GetAttribute("procedure"));
			// The empty middleName and initials are kept while the empty preferredDomainController
			// is dropped, and sendCredentials false sends no credentials despite the header.
			Assert.Equal("container,userPrincipalName,sAMAccountName,displayName,givenName,middleName,sn,initials,description,properties", Names(req.SelectSingleNode("request/data")));
			Assert.Null(req.SelectSingleNode("request/credentials"));

			using (Answer("Managed Active Directory", "DeleteUser", "<response><error code=\"2\">No such user</error></response>"))
				r = Soap<ManagedActiveDirectory>("ManagedActiveDirectory.asmx", "DeleteUser",
					"<user>CN=x</user><preferredDomainController>dc1</preferredDomainController><sendCredentials>true</sendCredentials>", Auth);
			// An error answer makes the method return false and puts the error element's text in
			// errorReturn; with sendCredentials true the credentials are forwarded.
			Assert.Equal("false", Out(r, "DeleteUserResult"));
			Assert.Equal("No such user", Out(r, "errorReturn"));
			Assert.Equal("admin", LastRequest().SelectSingleNode("request/credentials/user").InnerText);
		}

		[Fact]
		public void ManagedWebHosting_BuildsTheSiteRequestAndRefusesOneWithoutBindings()
		{
			// orgLdapPath is sent as org, empty fields are dropped, and sendCredentials=true with
			// the header forwards credentials.
			string fields = "orgLdapPath=OU=o|webServerName=w1|webRootShare=\\\\w1\\web|webRootPath=d:\\web|serverBindingsXmlString=<serverBindings><b port=\"80\"/></serverBindings>"
				+ "|webSiteName=s|preferredDomainController=dc1|serverAutoStart=1|frontpageExtendWeb=0|ftpSiteName=f|anonymousUserPass=p|allowChangeToLogFiles=0"
				+ "|webDirName=|logDirName=logs|uncUserPass=|propertiesXmlString=|serverComment=|sendCredentials=true";
			Post("ManagedWebHosting.asmx", "CreateCustomerWebSite", fields, Auth);
			XmlDocument req = LastRequest();
			Assert.Equal("org,webServerName,webRootShare,webRootPath,serverBindings,webSiteName,preferredDomainController,serverAutoStart,frontpageExtendWeb,"
				+ "ftpSiteName,anonymousUserPass,allowChangeToLogFiles,logDirName", Names(req.SelectSingleNode("request/data")));
			Assert.Equal("80", ((XmlElement)req.SelectSingleNode("request/data/serverBindings/b")).GetAttribute("port"));
			Assert.NotNull(req.SelectSingleNode("request/credentials"));

			int before = Logged();
			// Without bindings the call fails with an HTTP error, and the unchanged line count
			// shows no request was built.
			Assert.Throws<WebException>(() => Post("ManagedWebHosting.asmx", "CreateCustomerWebSite", fields.Replace("<serverBindings><b port=\"80\"/></serverBindings>", "")));
			Assert.Equal(before, Logged());
		}

		[Fact]
		public void SharePoint_BuildsOwnerAndUserLists()
		{
			// The owner element groups userPrincipalName, ownerEmail as email and ownerName as
			// name; lcid is sent as LCID, and no credentials are sent despite the header.
			Post("SharePoint.asmx", "CreateCustomerSite", "orgLdapPath=OU=o|target=t|siteName=s|site=/s|title=T|description=D|lcid=1033|userPrincipalName=a@b"
				+ "|ownerEmail=a@b.c|ownerName=Ann|preferredDomainController=dc1|webTemplate=STS|sendCredentials=false", Auth);
			XmlDocument req = LastRequest();
			Assert.Equal("userPrincipalName,email,name", Names(req.SelectSingleNode("request/data/owner")));
			Assert.Equal("1033", req.SelectSingleNode("request/data/LCID").InnerText);
			Assert.Null(req.SelectSingleNode("request/credentials"));

			// The empty target is dropped, and users comes last, after preferredDomainController.
			Post("SharePoint.asmx", "AddUsersToRole", "orgLdapPath=OU=o|siteName=s|target=|roleName=Reader|usersXmlString=<users><user>a@b</user></users>"
				+ "|preferredDomainController=dc1|sendCredentials=false");
			req = LastRequest();
			Assert.Equal("org,siteName,roleName,preferredDomainController,users", Names(req.SelectSingleNode("request/data")));
			Assert.Equal("a@b", req.SelectSingleNode("request/data/users/user").InnerText);
		}

		[Fact]
		public void WindowsBasedHosting_CreateCustomerDatabaseCarriesAttributesAndNeedsAPasswordWithAUser()
		{
			// serviceAcct and alternate become attributes of dataRootShare and algorithm,
			// megabytes comes before algorithm, dataFile comes last, and empty serverName and
			// logFileXmlString are dropped.
			string fields = "orgLdapPath=OU=o|serverName=|databaseName=db|preferredDomainController=dc1|sqlUserName=sa|sqlUserPass=pw|dataRootShare=\\\\s\\d"
				+ "|serviceAcct=svc|dataRootPath=d:\\d|dataFileXmlString=<dataFile><size>5</size></dataFile>|logFileXmlString=|algorithm=round|alternate=s2|megabytes=10|sendCredentials=false";
			Post("WindowsBasedHosting.asmx", "CreateCustomerDatabase", fields);
			XmlNode data = LastRequest().SelectSingleNode("request/data");
			Assert.Equal("org,databaseName,preferredDomainController,dataRootShare,dataRootPath,megabytes,algorithm,sqlUserName,sqlUserPass,dataFile", Names(data));
			Assert.Equal("svc", ((XmlElement)data["dataRootShare"]).GetAttribute("serviceAcct"));
			Assert.Equal("s2", ((XmlElement)data["algorithm"]).GetAttribute("alternate"));
			Assert.Equal("round", data["algorithm"].InnerText);

			int before = Logged();
			// A SQL user name with an empty password is refused, and no request is logged.
			Assert.Throws<WebException>(() => Post("WindowsBasedHosting.asmx", "CreateCustomerDatabase", fields.Replace("sqlUserPass=pw", "sqlUserPass=")));
			Assert.Equal(before, Logged());
		}

		[Fact]
		public void MPSGeneral_SubmitsTheGivenDataAndReturnsTheResponseOrTheError()
		{
			// namespaceToCall and procedureToCall become the request's namespace and procedure,
			// and the children of the given data, including the empty b, are passed on as they
			// are.
			string args = "<namespaceToCall>Custom</namespaceToCall><procedureToCall>DoIt</procedureToCall>"
				+ "<dataXmlBlob><data xmlns=\"\"><a>1</a><b/></data></dataXmlBlob><sendCredentials>true</sendCredentials>";
			XmlElement r = Soap<MPSGeneral>("MPSGeneral.asmx", "SubmitMpsRequest", args, Auth);
			XmlDocument req = LastRequest();
			Assert.Equal("Custom", req.DocumentElement.GetAttribute("namespace"));
			Assert.Equal("DoIt", req.DocumentElement.GetAttribute("procedure"));
			Assert.Equal("a,b", Names(req.SelectSingleNode("request/data")));
			Assert.NotNull(req.SelectSingleNode("request/credentials"));
			// With no canned answer, the result holds a response whose data echoes the request.
			Assert.Equal("1", r.SelectSingleNode("*/response/data/a").InnerText);

			using (Answer("Custom", "DoIt", "<response><error>Denied</error></response>"))
				r = Soap<MPSGeneral>("MPSGeneral.asmx", "SubmitMpsRequest", args);
			// An error answer leaves no response in the result and returns its text in
			// errorReturn.
			Assert.Null(r.SelectSingleNode("*/response"));
			Assert.Equal("Denied", Out(r, "errorReturn"));
		}

		[Fact]
		public void IISRM_AddsResourcesAndReturnsTheQueriedNodes()
		{
			// The call returns true and sends owner followed by the servers element from
			// serverXml.
			XmlElement r = Soap<IISRM>("IISRM.asmx", "AddIISResources", "<owner>o1</owner><serverXml><servers xmlns=\"\"><server name=\"w1\"/></servers></serverXml>"
				+ "<preferredDomainController></preferredDomainController><sendCredentials>false</sendCredentials>");
			Assert.Equal("true", Out(r, "AddIISResourcesResult"));
			Assert.Equal("owner,servers", Names(LastRequest().SelectSingleNode("request/data")));

			// QueryAllServers places the data children of the answer straight under its result
			// element, without a response wrapper.
			using (Answer("IIS Resource Manager", "QueryAllServers", "<response><data><serverNames><name>w1</name></serverNames></data></response>"))
				r = Soap<IISRM>("IISRM.asmx", "QueryAllServers", "<sendCredentials>false</sendCredentials>");
			Assert.Equal("w1", r.SelectSingleNode("*/serverNames/name").InnerText);
		}

		[Fact]
		public void IISSite_CreateSiteImportsTheGivenFragments()
		{
			// Each fragment goes as an escaped string and is parsed by the service; one string
			// holding key and properties becomes two data elements, and the result echoes the
			// request.
			XmlElement r = Soap<IISSite>("IISSite.asmx", "CreateSite", "<contentDirXml>&lt;contentDir value=\"c\"/&gt;</contentDirXml><logDirXml>&lt;logDir value=\"l\"/&gt;</logDirXml>"
				+ "<keyAndPropertiesXml>&lt;key&gt;&lt;path value=\"/\"/&gt;&lt;/key&gt;&lt;properties&gt;&lt;property name=\"AutoStart\" value=\"True\"/&gt;&lt;/properties&gt;</keyAndPropertiesXml><preferredDomainController>dc1</preferredDomainController>"
				+ "<sendCredentials>false</sendCredentials>");
			Assert.Equal("contentDir,logDir,key,properties,preferredDomainController", Names(LastRequest().SelectSingleNode("request/data")));
			Assert.Equal("AutoStart", ((XmlElement)LastRequest().SelectSingleNode("request/data/properties/property")).GetAttribute("name"));
			Assert.Equal("/", ((XmlElement)r.SelectSingleNode("*/response/data/key/path")).GetAttribute("value"));
		}
	}
}
