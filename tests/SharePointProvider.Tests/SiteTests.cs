/*
 * Drives the SharePoint provider's site-level procedures end to end. Most tests write request
 * files with StandIn.Request, run them through MpfHost.exe with StandIn.Run, and then check the
 * exit code, the printed output or the XML store that the service keeps. Several request files
 * given to one Run form a single transaction, which is how the rollback test makes a created site
 * disappear again. Tests that create a site also remove it, directly or through rollback, and they
 * assert that the store no longer holds it. The last three tests use provider library types
 * in-process, with no service involved.
 */
using System.Xml;
using Microsoft.Provisioning.Providers;
using Microsoft.Provisioning.Providers.Remoting.Xml;
using MSXML2;
using Xunit;
using static SharePointProvider.Tests.StandIn;

namespace SharePointProvider.Tests
{
    /// <summary>
    /// UserGroupTests joins the same "SharePoint" collection, so both classes share one StandIn
    /// fixture: one running service and one store file. xUnit runs the tests of a collection one at
    /// a time, so tests that change the store do not interleave.
    /// </summary>
    [Collection("SharePoint")]
    public class SiteTests
    {
        // Each read job puts its result into executeData.
        [Theory]
        [InlineData("GetLanguages", "", "<Language LCID=\"1031\"")]
        [InlineData("RefreshConfigCache", "<GUID>6b29fc40-ca47-1067-b31d-00dd010662da</GUID><adminGroupChanged>true</adminGroupChanged>", "<adminGroupChanged>true</adminGroupChanged></executeData>")]
        [InlineData("GetSiteTemplates", "<LCID>1033</LCID>", "<template id=\"2\" name=\"STS#2\" isCustom=\"False\" isHidden=\"False\" isUnique=\"False\"><title>Document Workspace</title>")]
        [InlineData("EnumerateFolder", "<folderUrl>Shared Documents</folderUrl>", "<url isFolder=\"1\" lastModified=\"2026-01-07 08:10:00Z\" url=\"Shared Documents/Plans\" /><url isFolder=\"0\"")]
        [InlineData("GetAttachments", "<list>Announcements</list><itemId>1</itemId>", "<attachment url=\"" + Team + "/Lists/Announcements/Attachments/1/agenda.txt\" />")]
        [InlineData("GetList", "<list>Announcements</list>", "<Permission MemberID=\"4\" Mask=\"138612807\" /><Permission MemberID=\"6\" Mask=\"138612807\" /></Permissions><Fields><Field name=\"ID\" title=\"ID\" type=\"Counter\" />")]
        [InlineData("GetLists", "", "<List guid=\"{A1B2C3D4-0000-0000-0000-000000000002}\" title=\"Shared Documents\"")]
        [InlineData("GetSite", "", "<Groups><Group ID=\"4\" Name=\"Team Editors\" Description=\"Edit the team's pages\" OwnerID=\"1\" OwnerIsUser=\"True\"><Users><User ID=\"1\" LoginName=\"SP\\alice\"")]
        [InlineData("GetSiteAndWeb", "", "<site>" + Team + "</site><web>" + Team + "</web>")]
        [InlineData("GetWeb", "", "<Role ID=\"6\" Name=\"Contributor\" Description=\"Can add content to existing document libraries and lists.\" Mask=\"138612807\"><Users><User ID=\"2\" LoginName=\"SP\\bob\"")]
        [InlineData("QueryListItems", "<list>Announcements</list><rowLimit>5</rowLimit><Where><BeginsWith><FieldRef Name=\"Title\" /><Value Type=\"Text\">Wel</Value></BeginsWith></Where><ViewFields><FieldRef Name=\"Body\" /></ViewFields>", "rs:data ItemCount=\"1\"><z:row ows_ID=\"1\" ows_Body=\"Welcome to the team site.\" /></rs:data>")]
        [InlineData("GetWebs", "", "<Webs><Web Url=\"" + Team + "/projects\" Title=\"Projects\" /></Webs>")]
        [InlineData("GetAllSubWebs", "", "<Web Url=\"" + Team + "/projects/alpha\" Title=\"Alpha\" /></Webs>")]
        [InlineData("GetListTemplates", "", "<ListTemplate Name=\"doclib\" DisplayName=\"Document Library\" Type=\"101\"")]
        [InlineData("WebUrlFromPageUrl", "<pageUrl>" + Team + "/projects/alpha/default.aspx</pageUrl>", "<siteUrl>" + Team + "/projects/alpha</siteUrl>")]
        public void ReadJobReturnsItsResult(string procedure, string data, string expected)
        {
            // Only GetLanguages and RefreshConfigCache are sent to the root URL. Every other row
            // targets the team site, so GetSiteTemplates, for example, gets Team as its target.
            AssertRead(procedure, data, procedure == "GetLanguages" || procedure == "RefreshConfigCache" ? Root : Team, expected);
        }

        /// <summary>
        /// Returns the path of an unexecuted CreateSite request aimed at the root. The new site's
        /// URL is built from the name, so NewSite("made") asks for Root + "/sites/made" with
        /// template STS#0 and LCID 1033.
        /// </summary>
        private static string NewSite(string name)
        {
            return Request("CreateSite", "<site>" + Root + "/sites/" + name + "</site><title>" + name + "</title><description>made by a test</description><ownerLogin>SP\\dan</ownerLogin>"
                + "<ownerName>Dan</ownerName><ownerEmail>dan@example.org</ownerEmail><LCID>1033</LCID><webTemplate>STS#0</webTemplate>", Root);
        }

        [Fact]
        public void CreateSiteThenDeleteSite()
        {
            Assert.Equal(0, Run(NewSite("made")).Exit);
            // The read is sent to the new site's own URL rather than Team, so the title and roles
            // checked below come from the site just created.
            Result web = Run(Request("GetWeb", "", Root + "/sites/made", "read"));
            Assert.Contains("title=\"made\"", web.Out);
            // The owner login passed to CreateSite must show up as user 1 in the new site's
            // Administrator role.
            Assert.Contains("<Role ID=\"4\" Name=\"Administrator\" Description=\"Has full control of the Web site.\" Mask=\"-1\"><Users><User ID=\"1\" LoginName=\"SP\\dan\"", web.Out);
            Assert.Equal(0, Run(Request("DeleteSite", "<site>" + Root + "/sites/made</site>", Root)).Exit);
            // The store keys sites by their server-relative URL, so the XPath looks for
            // '/sites/made' and not for the full http URL.
            Assert.Null(Store().SelectSingleNode("//Site[@Url='/sites/made']"));
        }

        // The failing step's SOAP fault reaches MpfHost as the stand-in's error string, and the
        // completed CreateSite is rolled back by deleting the site.
        [Fact]
        public void FailingStepDeletesTheCreatedSite()
        {
            // Both files go to one MpfHost run. The second step deletes a site that does not
            // exist, so it fails after the CreateSite has completed.
            Result r = Run(NewSite("doomed"), Request("DeleteSite", "<site>" + Root + "/sites/none</site>", Root));
            // Passing r.Err as the message puts the host's stderr into the test failure output.
            Assert.True(r.Exit == 1, r.Err);
            Assert.Contains("failed: There is no site at " + Root + "/sites/none.", r.Err);
            Assert.Contains("Rolled back:", r.Out);
            Assert.Null(Store().SelectSingleNode("//Site[@Url='/sites/doomed']"));
        }

        [Fact]
        public void UnknownProcedureIsNotImplemented()
        {
            // The host builds its error text from the procedure name plus "_Process not
            // implemented". JobTakesEffect relies on the same rule to make a step fail on purpose.
            Result r = Run(Request("FrobnicateSite", ""));
            Assert.Equal(1, r.Exit);
            Assert.Contains("FrobnicateSite_Process not implemented", r.Err);
        }

        [Fact]
        public void RemotedGetSchemaAnswersKnownTypesOnly()
        {
            var schemas = new RemotedGetSchema();
            // The indexer is keyed by the procedure name plus "_Data" and returns that procedure's
            // schema text as a string.
            string s = (string)schemas["WebUrlFromPageUrl_Data"];
            Assert.Contains("<ElementType name=\"pageUrl\" model=\"closed\" content=\"textOnly\"/>", s);
            Assert.Contains("<element type=\"siteUrl\" minOccurs=\"0\" maxOccurs=\"1\"/>", s);
            // An unknown key yields null instead of throwing.
            Assert.Null(schemas["NoSuch_Data"]);
        }

        // Text that is not well-formed XML leaves the request's executeData as it was.
        [Fact]
        public void ImportOfBadXmlLeavesExecuteData()
        {
            // This is an MSXML DOM reached through COM interop, the document type the provider
            // works on.
            DOMDocument doc = new DOMDocumentClass();
            doc.loadXML("<executeXml><executeData><target>t</target></executeData></executeXml>");
            // The second argument is cut off before its closing tags, so it cannot be parsed.
            DomImporter.ImportExecuteData(doc.documentElement, "<executeXml><executeData>");
            // Comparing doc.xml with the text it was loaded from shows that the existing target
            // element was neither removed nor replaced.
            Assert.Equal("<executeXml><executeData><target>t</target></executeData></executeXml>", doc.xml);
        }

        // An optional collection that Read did not find reads as empty.
        [Fact]
        public void MissingOptionalCollectionReadsEmpty()
        {
            var data = new XmlDataTypeBase();
            // The collection is built on data, and the test expects data.Read to fill it. The
            // executeData element read here has no "names" child at all.
            var names = new OptionalTextElementCollection(data, "names", "name");
            data.Read(new XmlDocument().CreateElement("executeData"));
            // Value must be an empty collection, not null, when its element is absent.
            Assert.Empty(names.Value);
        }
    }
}
