using System;
using System.Collections.Specialized;
using System.Xml;
using Microsoft.Provisioning.Providers.SharePoint.WebRefs;

namespace Microsoft.Provisioning.Providers.SharePoint
{
    /// <summary>
    /// <para><b>This class does not belong in version 2.x.</b></para>
    /// Store and operate on the state of permissions for a role or folder.
    /// This class is used on process and rollback.
    /// </summary>
    public class PermissionState
    {
        #region fields

        /// <summary>
        /// <para><b>This field does not belong in version 2.x.</b></para>
        /// Right for viewing items that permission is set on.
        /// </summary>
        public const string ViewList = "134283265";

        /// <summary>
        /// <para><b>This field does not belong in version 2.x.</b></para>
        /// The permissions entry read and updated by the state.
        /// </summary>
        private readonly XmlNode permissions;

        /// <summary>
        /// <para><b>This field does not belong in version 2.x.</b></para>
        /// Name of the role or folder that permission is set on.
        /// </summary>
        public readonly string Name;

        /// <summary>
        /// <para><b>This field does not belong in version 2.x.</b></para>
        /// The permissions entry read and updated by the state.
        /// </summary>
        public XmlNode Permissions { get { return permissions; } }

        /// <summary>
        /// <para><b>This field does not belong in version 2.x.</b></para>
        /// Group names added on process that rollback must remove.
        /// </summary>
        public readonly StringCollection removeGroupOnProcess =
                                                       new StringCollection();

        /// <summary>
        /// <para><b>This field does not belong in version 2.x.</b></para>
        /// Role names added on process that rollback must remove.
        /// </summary>
        public readonly StringCollection removeRoleOnProcess =
                                                       new StringCollection();

        /// <summary>
        /// <para><b>This field does not belong in version 2.x.</b></para>
        /// User names added on process that rollback must remove.
        /// </summary>
        public readonly StringCollection removeUserOnProcess =
                                                       new StringCollection();

        /// <summary>
        /// <para><b>This field does not belong in version 2.x.</b></para>
        /// Group names added or processed on process--used to
        /// compile <see cref="RollbackData" />.
        /// </summary>
        private readonly StringCollectionEx removeGroupOnRollback =
                                                         new StringCollectionEx();

        /// <summary>
        /// <para><b>This field does not belong in version 2.x.</b></para>
        /// Role names added or processed on process--used to
        /// compile <see cref="RollbackData" />.
        /// </summary>
        private readonly StringCollectionEx removeRoleOnRollback =
                                                         new StringCollectionEx();

        /// <summary>
        /// <para><b>This field does not belong in version 2.x.</b></para>
        /// User names added or processed on process--used to
        /// compile <see cref="RollbackData" />.
        /// </summary>
        private readonly StringCollectionEx removeUserOnRollback =
                                                         new StringCollectionEx();

        #endregion

        #region constructor
 
        /// <summary>
        /// <para><b>This constructor does not belong in version 2.x.</b></para>
        /// Constructor to assemble state on process.
        /// </summary>
        /// <param name="service"><para>service</para>
        /// <para>SharePoint web service.</para>
        /// </param>
        /// <param name="nodeIn">
        /// <para>nodeIn</para>
        /// <para>Element that contains child elements for <see cref="Role" />
        /// or <see cref="Folder" />.</para>
        /// <para>Child elements are Groups, Roles, or Users are collections of
        /// respectively Group, Role, or User elements
        /// that have values for child GroupName, RoleName, or LoginName.</para>
        /// </param>
        /// <param name="name"><para>name</para>
        /// <para>Value for <see cref="Name" />.</para>
        /// </param>
        /// <param name="type"><para>type</para>
        /// <para>Type of the object that permission is set on.</para>
        /// </param>
        public PermissionState(Permissions service, XmlNode nodeIn, string name,
                               string type)
        {
            Name = name;
            // assemble in-input state, changing any 0 PermissionMask to ViewList
            XmlNodeList groups =
                nodeIn.SelectNodes("Groups/Group/@GroupName");
            StringCollectionEx groupNamesIn;
            AssembleInputCollections(groups, out groupNamesIn, removeGroupOnProcess,
                             removeGroupOnRollback);
            XmlNodeList roles = nodeIn.SelectNodes("Roles/Role/@RoleName");
            StringCollectionEx roleNamesIn;
            AssembleInputCollections(roles, out roleNamesIn, removeRoleOnProcess,
                             removeRoleOnRollback);
            XmlNodeList users = nodeIn.SelectNodes("Users/User/@LoginName");
            StringCollectionEx userNamesIn;
            AssembleInputCollections(users, out userNamesIn, removeUserOnProcess,
                             removeUserOnRollback);

            // remove current permissions that are not in input
            permissions = Provider.GetPermissions(service, nodeIn.OwnerDocument,
                                                  name, type);
            // Each XPath reselects from the fetched permissions document, not from nodeIn. The
            // names are then read through the matching attribute XPath.
            groups = permissions.SelectNodes("Groups/Group");
            ProcessCurrentPermissions(groups, groupNamesIn, removeGroupOnRollback,
                             "@GroupName");
            roles = permissions.SelectNodes("Roles/Role");
            ProcessCurrentPermissions(roles, roleNamesIn, removeRoleOnRollback,
                             "@RoleName");
            users = permissions.SelectNodes("Users/User");
            ProcessCurrentPermissions(users, userNamesIn, removeUserOnRollback,
                             "@LoginName");
        }

        #endregion

        #region properties

        /// <summary>
        /// <para><b>This property does not belong in version 2.x.</b></para>
        /// Gets rollback data for process input.
        /// </summary>
        /// <returns>
        /// <para>[0]</para>
        /// <para>Name</para>
        /// <para>[1]</para>
        /// <para>Doc element element that contains child Groups, Roles,
        /// or Users elements.</para>
        /// <para>These children are collections of, respectively, Group,
        /// Role, or User elements for child GroupName, RoleName, or LoginName
        /// matches. <see cref="Policy" /> for exceptions regarding
        /// PermissionMask.</para>
        /// <para>[2]</para>
        /// <para>Groups to remove on rollback</para>
        /// <para>[3]</para>
        /// <para>Roles to remove on rollback</para>
        /// <para>[4]</para>
        /// <para>Users to remove on rollback</para>
        /// </returns>
        public string[] RollbackData
        {
            get
            {
                // The layout is two strings followed by three collections. The output order must
                // match the documented indexes: Name, permissions XML, then groups, roles and
                // users.
                RollbackData rsOut = new RollbackData(2, 3);
                rsOut.Strings[0] = Name;
                // This is serialised from the pruned permissions node each time the property is
                // read. Any later change to Permissions therefore appears in the rollback data.
                rsOut.Strings[1] = permissions.OuterXml;
                removeGroupOnRollback.AppendNonNulls(rsOut.Collections[0]);
                removeRoleOnRollback.AppendNonNulls(rsOut.Collections[1]);
                removeUserOnRollback.AppendNonNulls(rsOut.Collections[2]);
                return rsOut.GetArray();
            }
        }

        #endregion

        #region private static methods

        /// <summary>
        /// <para><b>This method does not belong in version 2.x.</b></para>
        /// Assemble collections produced on input processing.
        /// </summary>
        /// <param name="nodes"><para>nodes</para>
        /// <para>GroupName, RoleName, or LoginName attributes of the
        /// Group, Role, or User elements in input.</para>
        /// </param>
        /// <param name="names"><para>names</para>
        /// <para>[out]</para>
        /// <para>Group, Role, or User names in or elements,
        /// not distinguished, passed to rollback.</para>
        /// </param>
        /// <param name="removeOnProcess">
        /// <para>removeOnProcess</para>
        /// <para>Corresponds and may be the same as
        /// <see ref="removeGroupOnProcess" />,
        /// <see ref="removeRoleOnProcess" />, or
        /// <see ref="removeUserOnProcess" />.</para>
        /// </param>
        /// <param name="removeOnRollback">
        /// <para>removeOnRollback</para>
        /// <para>Corresponds and may be the same as
        /// <see ref="removeGroupOnRollback" />,
        /// <see ref="removeRoleOnRollback" />, or
        /// <see ref="removeUserOnRollback" />.</para>
        /// </param>
        private static void AssembleInputCollections(XmlNodeList nodes,
                    out StringCollectionEx names,
                    StringCollection removeOnProcess,
                    StringCollectionEx removeOnRollback)
        {
            // A fresh collection is created on each call. When nodes is empty, both names and the
            // rollback list stay empty, and every current entry of that kind is removed later.
            names = new StringCollectionEx();
            foreach (XmlNode node in nodes)
            {
                string name = node.Value;
                names.Add(name);
                // Every input name goes into removeOnRollback in the same order as names.
                // ProcessCurrentPermissions relies on this: an index found in names is used
                // directly as an index into removeOnRollback. This holds only because both
                // collections start empty here.
                removeOnRollback.Add(name);
                XmlNode nodeMask =
                    node.SelectSingleNode("../@PermissionMask");
                // Convert.ToInt32 throws if the PermissionMask text is not an integer, and
                // nodeMask is null when the element has no PermissionMask attribute. Both failures
                // abort the constructor.
                if (Convert.ToInt32(nodeMask.InnerXml) == 0)
                {
                    // A zero mask is rewritten in place in the caller's input document, so later
                    // readers of nodeIn see ViewList rather than 0. The name is also recorded in
                    // removeOnProcess.
                    removeOnProcess.Add(name);
                    nodeMask.InnerXml = ViewList;
                }
            }
        }

        /// <summary>
        /// <para><b>This method does not belong in version 2.x.</b></para>
        /// Remove current permissions on process that do not
        /// match input permissions, and update collections that
        /// record the removed or existing permissions.
        /// </summary>
        /// <param name="nodes"><para>nodes</para>
        /// <para><see cref="permissions" /> subtree of Group, Role, or User
        /// elements.</para>
        /// </param>
        /// <param name="names"><para>names</para>
        /// <para>Group, Role, or User names
        /// from input.</para>
        /// </param> 
        /// <param name="removeOnRollback"><para>removeOnRollback</para>
        /// <para>[in-out]</para>
        /// <para>Group, Role, or User names
        /// on which to clear out member existence.</para>
        /// <para>Non-null entries in class field must be added
        /// to <see cref="permissions" />.</para>
        /// </param>
        /// <param name="nameXPath">
        /// <para>nameXPath</para>
        /// <para>Example: "@GroupName" for Group.GroupName attribute.</para>
        /// </param>
        private static void ProcessCurrentPermissions(XmlNodeList nodes,
                                    StringCollectionEx names,
                                    StringCollectionEx removeOnRollback,
                                    string nameXPath)
        {
            foreach (XmlNode node in nodes)
            {
                string name = node.SelectSingleNode(nameXPath).Value;
                // If a name appears twice in the input, only its first index matches. The rollback
                // entry for the later duplicate therefore stays non-null.
                int i = names.IndexOfCI(name);
                // A current entry whose name does not match any input name is detached from
                // permissions. The RollbackData snapshot therefore no longer contains it.
                if (i == -1) // not there or null
                    node.ParentNode.RemoveChild(node);
                else // exists
                    removeOnRollback[i] = null;
            }
        }
        #endregion
    }
}
