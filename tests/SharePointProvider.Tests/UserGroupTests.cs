/*
 * Checks the SharePoint provider's user, group, role and permission procedures. Read procedures
 * are tested one by one against known answers from the service, and write procedures as multi-step
 * transactions. JobTakesEffect takes a canonical snapshot of the store and runs its steps in one
 * MpfHost process. It then checks the output in one of two ways: either the writes showed in the
 * reads and were rolled back by a trailing failing step, or the later reads no longer show what
 * the steps added and then removed. In both cases the store must finish equal to the snapshot.
 * Canon makes that comparison independent of element and attribute order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Xunit;
using static SharePointProvider.Tests.StandIn;

namespace SharePointProvider.Tests
{
    /// <summary>
    /// This class shares the collection with SiteTests, so both use the same StandIn fixture and
    /// run one test at a time.
    /// </summary>
    [Collection("SharePoint")]
    public class UserGroupTests
    {
        // Each user, group, role and permission read job puts the stand-in's answer into executeData.
        [Theory]
        [InlineData("GetAllUsersFromWeb", "", "<Users><User ID=\"3\" LoginName=\"SP\\carol\" Name=\"Carol Cole\" Email=\"carol@example.org\" Notes=\"\" /><User ID=\"2\"")]
        [InlineData("GetGroupInfo", "<Groups><Group GroupName=\"Team Editors\"/></Groups>", "</target><Groups><Group ID=\"4\" Name=\"Team Editors\" Description=\"Edit the team's pages\" OwnerID=\"1\" OwnerIsUser=\"True\" /></Groups></executeData>")]
        [InlineData("GetGroupsFromRole", "<roleName>Contributor</roleName>", "</roleName><Groups><Group ID=\"4\" Name=\"Team Editors\"")]
        [InlineData("GetGroupsFromSite", "", "<Groups><Group ID=\"4\" Name=\"Team Editors\"")]
        [InlineData("GetGroupsFromUser", "<userLoginName>SP\\bob</userLoginName>", "</userLoginName><Groups><Group ID=\"4\"")]
        [InlineData("GetGroupsFromWeb", "", "<Groups><Group ID=\"4\"")]
        [InlineData("GetRolesFromGroup", "<groupName>Team Editors</groupName>", "</groupName><Roles><Role ID=\"6\" Name=\"Contributor\"")]
        [InlineData("GetRolesFromUser", "<userLoginName>SP\\carol</userLoginName>", "</userLoginName><Roles><Role ID=\"5\" Name=\"Reader\"")]
        [InlineData("GetRolesFromWeb", "", "<Role ID=\"7\" Name=\"Administrator\" Description=\"Has full control of the Web site.\" Mask=\"-1\" /></Roles>")]
        [InlineData("GetRoleInfo", "<Roles><Role RoleName=\"Reader\"/></Roles>", "</target><Roles><Role ID=\"5\" Name=\"Reader\" Description=\"Has read-only access to the Web site.\"")]
        [InlineData("GetUserInfo", "<Users><User LoginName=\"SP\\bob\"/></Users>", "</target><Users><User ID=\"2\" LoginName=\"SP\\bob\" Name=\"Bob Baker\" Email=\"bob@example.org\" Notes=\"\" /></Users>")]
        [InlineData("GetUsersFromRole", "<roleName>Reader</roleName>", "</roleName><Users><User ID=\"3\" LoginName=\"SP\\carol\"")]
        [InlineData("GetUsersFromSite", "", "<Users><User ID=\"1\" LoginName=\"SP\\alice\"")]
        [InlineData("GetUsersFromWeb", "", "<Users><User ID=\"3\" LoginName=\"SP\\carol\"")]
        [InlineData("GetUserLoginFromEmail", "<Users><User Email=\"carol@example.org\"/></Users>", "</target><Users><User Login=\"SP\\carol\" Email=\"carol@example.org\" DisplayName=\"Carol Cole\" /></Users>")]
        [InlineData("GetPermissions", "<name>Announcements</name><type>List</type>", "<Permissions><Users><User LoginName=\"SP\\carol\" PermissionMask=\"138612801\" /></Users><Groups><Group GroupName=\"Team Editors\" PermissionMask=\"138612807\" /></Groups><Roles><Role RoleName=\"Contributor\" PermissionMask=\"138612807\" /></Roles></Permissions>")]
        public void ReadJobReturnsItsResult(string procedure, string data, string expected)
        {
            // Every row is sent to the team site. Each expected string includes the element that
            // ends the request data, such as "</roleName>", which shows that the answer was
            // appended after the request's own data.
            AssertRead(procedure, data, Team, expected);
        }

        // The steps (procedure, data pairs) run as one transaction whose read steps show the effect (each
        // '|'-separated part of expected; with no failing step: the reads after the first removal lack it);
        // with a failing step after them the completed steps are rolled back. The store ends as before.
        [Theory]
        [InlineData(new[] { "AddGroup", "<groupName>Writers</groupName><ownerId>SP\\alice</ownerId><ownerType>user</ownerType><defaultUserLoginName>SP\\bob</defaultUserLoginName><description>They write</description>",
            "AddUsersToGroup", "<groupName>Writers</groupName><Users><User LoginName=\"SP\\carol\" Name=\"\" Email=\"\" Notes=\"\"/><User LoginName=\"SP\\bob\" Name=\"\" Email=\"\" Notes=\"\"/></Users>",
            "GetGroupsFromUser", "<userLoginName>SP\\carol</userLoginName>" }, "<userLoginName>SP\\carol</userLoginName><Groups><Group Name=\"Writers\" Description=\"They write\" OwnerID=\"1\" OwnerIsUser=\"True\" /></Groups>", true)]
        [InlineData(new[] { "AddRole", "<roleName>Auditor</roleName><description>Audits</description><permissionMask>7</permissionMask>",
            "AddGroupToRole", "<roleName>Auditor</roleName><groupName>Team Editors</groupName>",
            "AddUsersToRole", "<roleName>Auditor</roleName><Users><User LoginName=\"SP\\bob\" Name=\"\" Email=\"\" Notes=\"\"/></Users>",
            "GetRolesFromUser", "<userLoginName>SP\\bob</userLoginName>", "GetRolesFromGroup", "<groupName>Team Editors</groupName>" },
            "<userLoginName>SP\\bob</userLoginName><Roles><Role Name=\"Auditor\" Description=\"Audits\" Mask=\"7\" /><Role Name=\"Contributor\"|<groupName>Team Editors</groupName><Roles><Role Name=\"Auditor\"", true)]
        [InlineData(new[] { "RemoveGroupFromRole", "<roleName>Contributor</roleName><groupName>Team Editors</groupName>",
            "RemoveUsersFromGroup", "<groupName>Team Editors</groupName><Users><User LoginName=\"SP\\bob\"/><User LoginName=\"SP\\carol\"/></Users>",
            "RemoveUsersFromRole", "<roleName>Reader</roleName><Users><User LoginName=\"SP\\carol\"/></Users>",
            "GetRolesFromGroup", "<groupName>Team Editors</groupName>", "GetGroupsFromUser", "<userLoginName>SP\\bob</userLoginName>", "GetRolesFromUser", "<userLoginName>SP\\carol</userLoginName>" },
            "<groupName>Team Editors</groupName><Roles />|<userLoginName>SP\\bob</userLoginName><Groups />|<userLoginName>SP\\carol</userLoginName><Roles />", true)]
        [InlineData(new[] { "UpdateGroupInfo", "<groupName>Team Editors</groupName><newGroupName>Editors</newGroupName><ownerId>SP\\bob</ownerId><ownerType>user</ownerType><description>Renamed</description>",
            "GetGroupsFromSite", "" }, "<Group ID=\"4\" Name=\"Editors\" Description=\"Renamed\" OwnerID=\"2\" OwnerIsUser=\"True\" />", true)]
        [InlineData(new[] { "AddGroup", "<groupName>Designers</groupName><ownerId>SP\\alice</ownerId><ownerType>user</ownerType><defaultUserLoginName>SP\\bob</defaultUserLoginName><description>Design</description>",
            "UpdateGroupInfo", "<groupName>Designers</groupName><newGroupName>Artists</newGroupName><ownerId>SP\\alice</ownerId><ownerType>user</ownerType><description>Draw</description>",
            "GetGroupsFromSite", "" }, "<Group Name=\"Artists\" Description=\"Draw\" OwnerID=\"1\" OwnerIsUser=\"True\" />", true)]
        [InlineData(new[] { "UpdateRoleInfo", "<roleName>Reader</roleName><newRoleName>Viewer</newRoleName><description>Views</description><permissionMask>1</permissionMask>",
            "GetRolesFromUser", "<userLoginName>SP\\carol</userLoginName>" }, "<Role ID=\"5\" Name=\"Viewer\" Description=\"Views\" Mask=\"1\" />", true)]
        [InlineData(new[] { "UpdateUserInfo", "<loginName>SP\\carol</loginName><name>Caroline</name><email>caroline@example.org</email><notes>renamed</notes>",
            "GetUserInfo", "<Users><User LoginName=\"SP\\carol\"/></Users>" }, "<User ID=\"3\" LoginName=\"SP\\carol\" Name=\"Caroline\" Email=\"caroline@example.org\" Notes=\"renamed\" />", true)]
        [InlineData(new[] { "SetListPermissions", "<name>Announcements</name><Permissions><Users><User LoginName=\"SP\\carol\" PermissionMask=\"0\"/><User LoginName=\"SP\\bob\" PermissionMask=\"5\"/></Users><Groups><Group GroupName=\"Team Editors\" PermissionMask=\"1\"/></Groups><Roles/></Permissions>",
            "GetPermissions", "<name>Announcements</name><type>List</type>" }, "<Users><User LoginName=\"SP\\bob\" PermissionMask=\"5\" /></Users><Groups><Group GroupName=\"Team Editors\" PermissionMask=\"1\" /></Groups><Roles><Role RoleName=\"Contributor\"", true)]
        [InlineData(new[] { "AddGroup", "<groupName>R&amp;D</groupName><ownerId>SP\\alice</ownerId><ownerType>user</ownerType><defaultUserLoginName>SP\\bob</defaultUserLoginName><description>Research</description>",
            "SetListPermissions", "<name>Announcements</name><Permissions><Users/><Groups><Group GroupName=\"R&amp;D\" PermissionMask=\"5\"/></Groups><Roles/></Permissions>",
            "SetListPermissions", "<name>Announcements</name><Permissions><Users/><Groups><Group GroupName=\"R&amp;D\" PermissionMask=\"0\"/></Groups><Roles/></Permissions>",
            "GetPermissions", "<name>Announcements</name><type>List</type>" }, "<Groups><Group GroupName=\"Team Editors\" PermissionMask=\"138612807\" /></Groups>", true)]
        [InlineData(new[] { "UpdateWebPermissions", "<Permissions><Users/><Groups/><Roles><Role RoleName=\"Reader\" PermissionMask=\"7\"/><Role RoleName=\"Contributor\" PermissionMask=\"3\"/></Roles></Permissions>",
            "GetPermissions", "<name>" + Team + "</name><type>Web</type>" }, "<Roles><Role RoleName=\"Reader\" PermissionMask=\"7\" /><Role RoleName=\"Contributor\" PermissionMask=\"3\" />", true)]
        [InlineData(new[] { "UpdateWebPermissions", "<Permissions><Users><User LoginName=\"SP\\carol\" PermissionMask=\"5\"/></Users><Groups><Group GroupName=\"Team Editors\" PermissionMask=\"3\"/></Groups><Roles/></Permissions>",
            "GetPermissions", "<name>" + Team + "</name><type>Web</type>" }, "<Users><User LoginName=\"SP\\carol\" PermissionMask=\"5\" /></Users><Groups><Group GroupName=\"Team Editors\" PermissionMask=\"3\" /></Groups>", true)]
        [InlineData(new[] { "AddGroup", "<groupName>Temp</groupName><ownerId>Team Editors</ownerId><ownerType>group</ownerType><defaultUserLoginName>SP\\bob</defaultUserLoginName><description>Short-lived</description>",
            "RemoveGroup", "<groupName>Temp</groupName>", "AddRole", "<roleName>Temp</roleName><description>Short-lived</description><permissionMask>1</permissionMask>", "RemoveRole", "<roleName>Temp</roleName>",
            "GetGroupsFromUser", "<userLoginName>SP\\bob</userLoginName>", "GetRolesFromWeb", "" }, "Temp", false)]
        [InlineData(new[] { "AddUsersToRole", "<roleName>Reader</roleName><Users><User LoginName=\"SP\\gina\" Name=\"Gina\" Email=\"gina@example.org\" Notes=\"\"/></Users>",
            "RemoveUserFromWeb", "<userLoginName>SP\\gina</userLoginName>", "GetUsersFromWeb", "",
            "RemoveUsersFromSite", "<Users><User LoginName=\"SP\\gina\"/></Users>", "GetUsersFromSite", "" }, "gina", false)]
        public void JobTakesEffect(string[] steps, string expected, bool rollBack)
        {
            // This snapshot is compared with the store again at the end, after every step has run.
            string before = Canon(Store().DocumentElement);
            var files = new List<string>();
            // steps alternates procedure and data, so steps[i] is a procedure and steps[i + 1] is
            // its data. An odd-length array would throw. Every file, including the Get reads,
            // targets Team with the default "write" type.
            for (int i = 0; i < steps.Length; i += 2) files.Add(Request(steps[i], steps[i + 1]));
            // FailingStep has no implementation, so this last step always fails, and the host must
            // roll back every step before it.
            if (rollBack) files.Add(Request("FailingStep", ""));
            // All files go to one MpfHost process, which makes them one transaction.
            Result r = Run(files.ToArray());
            if (rollBack)
            {
                // The message names the failing step's file path. That path is files.Last(), the
                // FailingStep request added above.
                Assert.Contains("Step " + files.Last() + " failed: FailingStep_Process not implemented", r.Err);
                // IDs that the store hands out are left out of the comparison.
                foreach (string part in expected.Split('|')) Assert.Contains(Regex.Replace(part, " ID=\"\\d+\"", ""), Regex.Replace(r.Out, " ID=\"\\d+\"", ""));
            }
            else
            {
                // Rows without rollback must end with a zero exit, because their own Remove steps
                // undo the additions.
                Assert.True(r.Exit == 0, r.Err);
                // Only the read steps after the first removal show the effect.
                var reads = r.Out.Split('\n').SkipWhile(l => !l.Contains("procedure=\"Remove")).Where(l => l.Contains("procedure=\"Get")).ToList();
                // This guards against an empty filter, which would let Assert.All pass without
                // checking anything.
                Assert.NotEmpty(reads);
                Assert.All(reads, l => Assert.DoesNotContain(expected, l));
            }
            // Rollback rows pass only if every completed write was undone, and the other rows only
            // if their removals cleared everything the additions made.
            Assert.Equal(before, Canon(Store().DocumentElement));
        }

        // An element's name, attributes and children, each in sorted order; the site's ID counter left out.
        private static string Canon(XmlElement e)
        {
            // Leaving out NextID means a change to that attribute alone cannot fail the comparison
            // in JobTakesEffect.
            var attrs = e.Attributes.Cast<XmlAttribute>().Where(a => a.Name != "NextID").Select(a => a.Name + "=" + a.Value).OrderBy(s => s);
            // Children are canonicalized recursively and then sorted, so an element put back at a
            // different position among its siblings still matches.
            var kids = e.ChildNodes.OfType<XmlElement>().Select(Canon).OrderBy(s => s);
            // Only element children are visited, so text content is not compared. For a Site
            // element with Url="/sites/team", a NextID attribute and children B then A, the result
            // is "<Site Url=/sites/team><A ></><B ></></>".
            return "<" + e.Name + " " + string.Join(" ", attrs) + ">" + string.Join("", kids) + "</>";
        }
    }
}
